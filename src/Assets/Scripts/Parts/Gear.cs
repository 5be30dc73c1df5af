/// <summary>
/// A Part built from a stack of GearPart layers, whose layer types and sound clips are chosen in
/// Initialize by splitting the GameObject name on '_' and '+'. Depth and Rotation setters pass
/// their value down to every layer, and layer i sits at Depth + i. DecodeFrom and EncodeTo store
/// each layer under "P0", "P1" and so on, plus an EasyLevel value. Update eases the transform
/// toward the three slerp targets, while the hit tests, pickups and drawing methods walk the layers
/// one by one. Initialize must run before any other member here, because _gearParts and _audioClips
/// stay null until it does.
/// </summary>
public class Gear : Part {
	/// <summary>
	/// Two slots: slot 0 holds the "gear_in_" clip and slot 1 the "gear_out_" clip. A slot holds
	/// null when nothing was loaded, or when the first layer is "Void".
	/// </summary>
	private UnityEngine.AudioClip[] _audioClips;
	
	/// <summary>
	/// 0 by default. DecodeFrom sets 1 when "IsStatic" is true. DrawEasyMark draws a magenta mark
	/// for 1 and cyan marks otherwise, adding extra squares from 3 upward.
	/// </summary>
	private uint _easyLevel;

	/// <summary>
	/// One entry per middle name token, in name order. The entry order is also the depth order, so
	/// the first entry is the lowest layer.
	/// </summary>
	protected GearPart[] _gearParts;
	
	/// <summary>
	/// Only stored and returned; nothing in this class reads it.
	/// </summary>
	private float _scrollPosition;

	/// <summary>
	/// Builds both resource paths from the size suffix, for example "large" gives
	/// "Sounds/Effect/gear_in_large" and "Sounds/Effect/gear_out_large". A missing or non-AudioClip
	/// resource leaves null in the slot. _audioClips must already be allocated.
	/// </summary>
	private void _LoadAudioClips( string sizeName ) {
		_audioClips[0] = UnityEngine.Resources.Load("Sounds/Effect/gear_in_" + sizeName) as UnityEngine.AudioClip;
		_audioClips[1] = UnityEngine.Resources.Load("Sounds/Effect/gear_out_" + sizeName) as UnityEngine.AudioClip;
	}

	public UnityEngine.AudioClip[] AudioClips {
		get { return _audioClips; }
	}

	public uint EasyLevel {
		get { return _easyLevel; }
		set { _easyLevel = value; }
	}

	public GearPart[] GearParts {
		get { return _gearParts; }
	}
	
	/// <summary>
	/// Stacks the layers on consecutive depths. For example, Depth = 5 with three layers gives the
	/// layers depths 5, 6 and 7. GetHighestDepth and the depth-filtered hit tests rely on this
	/// spacing.
	/// </summary>
	public override int Depth {
		get { return base.Depth; }
		set {
			base.Depth = value;
			
			for (int index = 0; index < _gearParts.Length; ++index) {
				var gearPart = _gearParts[index];
				gearPart.Depth = value + index;
			}
		}
	}

	/// <summary>
	/// After the base stores the angle, each layer recomputes AccumulatedTeeth from the same
	/// Rotation, converted by that layer's own DegreeToTeeth.
	/// </summary>
	public override float Rotation {
		get {
			return base.Rotation;
		}

		set {
			base.Rotation = value;
			foreach ( GearPart gearPart in _gearParts ) {
				gearPart.AccumulatedTeeth = gearPart.DegreeToTeeth( Rotation );
			}
		}
	}

	public float ScrollPosition {
		get { return _scrollPosition; }
		set { _scrollPosition = value; }
	}
	
	/// <summary>
	/// While true, Update moves the transform toward the three targets below each frame. Update
	/// clears it once the position is within 0.002 of the target on every axis.
	/// </summary>
	private bool _isSlerpMode = false;
	public bool IsSlerpMode {
		get { return _isSlerpMode; }
		set { _isSlerpMode = value; }
	}
	
	/// <summary>
	/// Target position for the easing in Update; it starts at zero.
	/// </summary>
	private UnityEngine.Vector3 _localPosition3DSlerp = UnityEngine.Vector3.zero;
	public UnityEngine.Vector3 LocalPosition3DSlerp {
		get { return _localPosition3DSlerp; }
		set { _localPosition3DSlerp = value; }
	}
	
	/// <summary>
	/// Target rotation for the easing in Update; it starts at identity.
	/// </summary>
	private UnityEngine.Quaternion _localRotation3DSlerp = UnityEngine.Quaternion.identity;
	public UnityEngine.Quaternion LocalRotation3DSlerp {
		get { return _localRotation3DSlerp; }
		set { _localRotation3DSlerp = value; }
	}
	
	/// <summary>
	/// Target scale starts at one on every axis, so easing without setting it keeps the normal
	/// size.
	/// </summary>
	private UnityEngine.Vector3 _localScale3DSlerp = new UnityEngine.Vector3(1f,1f,1f);
	public UnityEngine.Vector3 LocalScale3DSlerp {
		get { return _localScale3DSlerp; }
		set { _localScale3DSlerp = value; }
	}

	/// <summary>
	/// Only stored and returned; nothing in this class reads it.
	/// </summary>
	private float _lastDeltaDegreeAngle = 0.0f;
	public float LastDeltaDegreeAngle { 
		get { return _lastDeltaDegreeAngle; }
		set { _lastDeltaDegreeAngle = value; }
	}

	/// <summary>
	/// The first token and the last two tokens are not layers; only the tokens between them are.
	/// For example, "A_NormalLarge_B_C" splits into four tokens and gives one NormalLarge layer
	/// plus the "large" clips. A name with exactly three tokens gives an empty layer array. With
	/// fewer than three, the array size goes negative and creating the array throws.
	/// </summary>
	public override void Initialize() {
		// 識別子を取得
		var identifierName = gameObject.name;
		
		// "_"と"+"で分割
		var separatedIdentifierNameList = identifierName.Split(new char[]{'_', '+'});
		
		// Allocated before any _LoadAudioClips call, which writes into it.
		_audioClips = new UnityEngine.AudioClip[2];
		
		// part の配列を初期化
		_gearParts = new GearPart[separatedIdentifierNameList.Length - 3];

		// Five or more tokens means two or more layers, so the "multi" clips are loaded first. A
		// Useless or Void first layer later replaces them, while Fine and Normal layers leave them
		// in place.
		if ( 4 < separatedIdentifierNameList.Length ) {
			_LoadAudioClips( "multi" );
		}

		// Exactly four tokens means exactly one layer. The Fine and Normal cases only load their
		// own size clips in this case.
		var isSinglePart = separatedIdentifierNameList.Length == 4;

		// パーツのタイプの数だけループ
		for ( var partTypeIndex = 1; partTypeIndex < separatedIdentifierNameList.Length - 2; ++partTypeIndex ) {
			// Only the first layer, token index 1, may choose the clips. Later layers never touch
			// _audioClips.
			var isFirst = partTypeIndex == 1;
			// タイプごとに Part の派生クラスを生成
			// サイズ判定
			switch ( separatedIdentifierNameList[partTypeIndex] ) {
			// Each case stores its subclass at partTypeIndex - 1, passing this gear and the layer
			// index. A token that matches no case leaves its slot null.
			case "FineHuge" : _gearParts[partTypeIndex - 1] = new GearPart_FineHuge( this, partTypeIndex - 1 );
				if ( isFirst && isSinglePart ) { _LoadAudioClips( "huge" ); }
				break;
			case "FineLarge" :
				_gearParts[partTypeIndex - 1] = new GearPart_FineLarge( this, partTypeIndex - 1 );
				if ( isFirst && isSinglePart ) { _LoadAudioClips( "large" ); }
				break;
			case "FineMedium" :
				_gearParts[partTypeIndex - 1] = new GearPart_FineMedium( this, partTypeIndex - 1 );
				if ( isFirst && isSinglePart ) { _LoadAudioClips( "medium" ); }
				break;
			case "FineSmall" :
				_gearParts[partTypeIndex - 1] = new GearPart_FineSmall( this, partTypeIndex - 1 );
				if ( isFirst && isSinglePart ) { _LoadAudioClips( "small" ); }
				break;
			case "NormalHuge" :
				_gearParts[partTypeIndex - 1] = new GearPart_NormalHuge( this, partTypeIndex - 1 );
				if ( isFirst && isSinglePart ) { _LoadAudioClips( "huge" ); }
				break;
			case "NormalLarge" :
				_gearParts[partTypeIndex - 1] = new GearPart_NormalLarge( this, partTypeIndex - 1 );
				if ( isFirst && isSinglePart ) { _LoadAudioClips( "large" ); }
				break;
			case "NormalMedium" :
				_gearParts[partTypeIndex - 1] = new GearPart_NormalMedium( this, partTypeIndex - 1 );
				if ( isFirst && isSinglePart ) { _LoadAudioClips( "medium" ); }
				break;
			case "NormalSmall" :
				_gearParts[partTypeIndex - 1] = new GearPart_NormalSmall( this, partTypeIndex - 1 );
				if ( isFirst && isSinglePart ) { _LoadAudioClips( "small" ); }
				break;
			// Useless types load their size clips whenever they are first, even with several
			// layers, so they replace the "multi" clips.
			case "UselessHuge" :
				_gearParts[partTypeIndex - 1] = new GearPart_UselessHuge( this, partTypeIndex - 1 );
				if ( isFirst ) { _LoadAudioClips( "huge" ); }
				break;
			case "UselessLarge" :
				_gearParts[partTypeIndex - 1] = new GearPart_UselessLarge( this, partTypeIndex - 1 );
				if ( isFirst ) { _LoadAudioClips( "large" ); }
				break;
			case "UselessMedium" :
				_gearParts[partTypeIndex - 1] = new GearPart_UselessMedium( this, partTypeIndex - 1 );
				if ( isFirst ) { _LoadAudioClips( "medium" ); }
				break;
			case "UselessSmall" :
				_gearParts[partTypeIndex - 1] = new GearPart_UselessSmall( this, partTypeIndex - 1 );
				if ( isFirst ) { _LoadAudioClips( "small" ); }
				break;
			case "UselessTiny" :
				_gearParts[partTypeIndex - 1] = new GearPart_UselessTiny( this, partTypeIndex - 1 );
				if ( isFirst ) { _LoadAudioClips( "tiny" ); }
				break;
			// A Void first layer empties both clip slots, including any "multi" clips loaded
			// above.
			case "Void" :
				_gearParts[partTypeIndex - 1] = new GearPart_Void( this, partTypeIndex - 1 );
				if ( isFirst ) {
					_audioClips[0] = null;
					_audioClips[1] = null;
				}
				break;
			// The Half variants reuse the ordinary small and medium clip sets.
			case "FineSmallHalf" : _gearParts[partTypeIndex - 1] = new GearPart_FineSmallHalf( this, partTypeIndex - 1 );
				if ( isFirst && isSinglePart ) { _LoadAudioClips( "small" ); }
				break;
			case "FineMediumHalf" :
				_gearParts[partTypeIndex - 1] = new GearPart_FineMediumHalf( this, partTypeIndex - 1 );
				if ( isFirst && isSinglePart ) { _LoadAudioClips( "medium" ); }
				break;
			case "NormalSmallHalf" :
				_gearParts[partTypeIndex - 1] = new GearPart_NormalSmallHalf( this, partTypeIndex - 1 );
				if ( isFirst && isSinglePart ) { _LoadAudioClips( "small" ); }
				break;
			case "NormalMediumHalf" :
				_gearParts[partTypeIndex - 1] = new GearPart_NormalMediumHalf( this, partTypeIndex - 1 );
				if ( isFirst && isSinglePart ) { _LoadAudioClips( "medium" ); }
				break;
			} // switch 
		} // for
	}

	/// <summary>
	/// The base fields are read first. The layer count comes from the name and not from the table,
	/// so each existing layer reads "P" plus its index in array order. A missing key passes null to
	/// that layer's DecodeFrom.
	/// </summary>
	public override void DecodeFrom( System.Collections.Hashtable ht ) {
		base.DecodeFrom( ht );
		
		int index = 0;
		foreach ( GearPart part in _gearParts ) {
			System.Collections.Hashtable partHt = ht["P" + (index++)] as System.Collections.Hashtable;
			part.DecodeFrom( partHt );
		}
		
		// When "IsStatic" is present it wins over "EasyLevel": true maps to 1 and false to 0. With
		// neither key, the level is 0.
		if ( ht.ContainsKey("IsStatic") ) {
			if ( System.Convert.ToBoolean( ht["IsStatic"] ) == true ) {
				EasyLevel = 1;
			} else {
				EasyLevel = 0;
			}
		} else {
			EasyLevel = ht.ContainsKey( "EasyLevel" ) ? System.Convert.ToUInt32( ht["EasyLevel"] ) : 0;
		}
	}

	/// <summary>
	/// Mirrors DecodeFrom: the base comes first, then one new sub-table per layer under "P0", "P1"
	/// and so on. Hashtable.Add throws if a key already exists, so ht must not already hold these
	/// keys or "EasyLevel".
	/// </summary>
	public override void EncodeTo ( System.Collections.Hashtable ht ) {
		base.EncodeTo ( ht );
		
		int index = 0;
		foreach ( GearPart part in _gearParts ) {
			System.Collections.Hashtable partHt = new System.Collections.Hashtable();
			part.EncodeTo ( partHt );

			ht.Add( "P" + (index++), partHt );
		}
		
		// A zero level is left out. DecodeFrom reads a missing key back as 0, so the value
		// survives the round trip. "IsStatic" is never written.
		if ( 0 < _easyLevel ) {
			ht.Add ( "EasyLevel", _easyLevel );
		}
	}

	/// <summary>
	/// Each frame closes a deltaTime * 6 share of the remaining gap. At 60 fps that is about 0.1,
	/// so roughly 10% per frame, giving an approach that slows down toward the target.
	/// </summary>
	protected override void Update () {
		if ( IsSlerpMode ) {
			LocalPosition3D = UnityEngine.Vector3.Lerp ( LocalPosition3D,  LocalPosition3DSlerp, UnityEngine.Time.deltaTime * 6.0f );
			LocalRotation3D = UnityEngine.Quaternion.Lerp ( LocalRotation3D,  LocalRotation3DSlerp, UnityEngine.Time.deltaTime * 6.0f );
			LocalScale3D = UnityEngine.Vector3.Lerp ( LocalScale3D,  LocalScale3DSlerp, UnityEngine.Time.deltaTime * 6.0f );
			
			// Only the position decides when easing ends. Rotation and scale stop where they are
			// once the position settles.
			if ( 0.002f < UnityEngine.Mathf.Abs ( LocalPosition3D.x - LocalPosition3DSlerp.x )
			  || 0.002f < UnityEngine.Mathf.Abs ( LocalPosition3D.y - LocalPosition3DSlerp.y )
			  || 0.002f < UnityEngine.Mathf.Abs ( LocalPosition3D.z - LocalPosition3DSlerp.z ) ) {
				IsSlerpMode = true;
			} else {
				IsSlerpMode = false;
			}
		}
	}

	public override string ToString ()
	{
	    // The name holds the layer tokens, so the printed value shows the layer makeup.
	    return gameObject.name;
	}

	/// <summary>
	/// Returns the largest RadiusOuter of all layers, or 0 when there are none.
	/// </summary>
	public float MaxRadius() {
		var r = 0.0f;
		foreach ( GearPart gearPart in _gearParts ) {
			r = UnityEngine.Mathf.Max( r, gearPart.RadiusOuter );
		}
		return r;
	}

	/// <summary>
	/// Draws corner brackets around the first layer's Box, just below it, and around the last
	/// layer's Box, just above it. Rect x maps to world x, Rect y maps to world z, and height runs
	/// along world y. Each corner gets two 0.7-long ticks along the edges and one 0.35-long
	/// vertical tick. The brackets are gray when locked and magenta otherwise.
	/// </summary>
	public override void DrawSelectedBox() {
		if ( _gearParts.Length <= 0 ) {
			return;
		}

		float	HighlightBoxHeight		=	0.35f;
		float	HighlightBoxLength		=	0.7f;

		GearPart first = _gearParts[ 0 ];
		GearPart last = _gearParts[ _gearParts.Length - 1 ];

		UnityEngine.Rect rFirst = first.Box;
		UnityEngine.Rect rLast = last.Box;

		var horizontalLineColor = IsLocked ? UnityEngine.Color.gray : UnityEngine.Color.magenta;
		
		// 前後の箱表示
		{
			// The first layer is the lowest, so its bracket sits 0.55 below its layer height and
			// its vertical ticks point up.
			var highlight = first.Depth * DepthGap - 0.55f;
			
			Utilities.Draw3DLine( new UnityEngine.Vector3( rFirst.xMin, highlight, rFirst.yMin ), new UnityEngine.Vector3( rFirst.xMin + HighlightBoxLength, highlight, rFirst.yMin ), horizontalLineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( rFirst.xMax - HighlightBoxLength, highlight, rFirst.yMin ), new UnityEngine.Vector3( rFirst.xMax, highlight, rFirst.yMin ), horizontalLineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( rFirst.xMin, highlight, rFirst.yMin ), new UnityEngine.Vector3( rFirst.xMin, highlight + HighlightBoxHeight, rFirst.yMin ), horizontalLineColor );
			
			Utilities.Draw3DLine( new UnityEngine.Vector3( rFirst.xMin, highlight, rFirst.yMax ), new UnityEngine.Vector3( rFirst.xMin + HighlightBoxLength, highlight, rFirst.yMax ), horizontalLineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( rFirst.xMax - HighlightBoxLength, highlight, rFirst.yMax ), new UnityEngine.Vector3( rFirst.xMax, highlight, rFirst.yMax ), horizontalLineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( rFirst.xMin, highlight, rFirst.yMax ), new UnityEngine.Vector3( rFirst.xMin, highlight + HighlightBoxHeight, rFirst.yMax ), horizontalLineColor );
			
			Utilities.Draw3DLine( new UnityEngine.Vector3( rFirst.xMin, highlight, rFirst.yMin ), new UnityEngine.Vector3( rFirst.xMin, highlight, rFirst.yMin + HighlightBoxLength ), horizontalLineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( rFirst.xMin, highlight, rFirst.yMax - HighlightBoxLength ), new UnityEngine.Vector3( rFirst.xMin, highlight, rFirst.yMax ), horizontalLineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( rFirst.xMax,highlight, rFirst.yMax ), new UnityEngine.Vector3( rFirst.xMax, highlight + HighlightBoxHeight, rFirst.yMax ), horizontalLineColor );
			
			Utilities.Draw3DLine( new UnityEngine.Vector3( rFirst.xMax, highlight, rFirst.yMin ), new UnityEngine.Vector3( rFirst.xMax, highlight, rFirst.yMin + HighlightBoxLength ), horizontalLineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( rFirst.xMax, highlight, rFirst.yMax - HighlightBoxLength ), new UnityEngine.Vector3( rFirst.xMax, highlight, rFirst.yMax ), horizontalLineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( rFirst.xMax, highlight, rFirst.yMin ), new UnityEngine.Vector3( rFirst.xMax, highlight + HighlightBoxHeight, rFirst.yMin ), horizontalLineColor );
		}
		
		{
			// The last layer is the highest, so its bracket sits 0.55 above and its vertical ticks
			// point down, framing the whole stack.
			var highlight = last.Depth * DepthGap + 0.55f;
			
			Utilities.Draw3DLine( new UnityEngine.Vector3( rLast.xMin, highlight, rLast.yMin ), new UnityEngine.Vector3( rLast.xMin + HighlightBoxLength, highlight, rLast.yMin ), horizontalLineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( rLast.xMax - HighlightBoxLength, highlight, rLast.yMin ), new UnityEngine.Vector3( rLast.xMax, highlight, rLast.yMin ), horizontalLineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( rLast.xMin, highlight, rLast.yMin ), new UnityEngine.Vector3( rLast.xMin, highlight - HighlightBoxHeight, rLast.yMin ), horizontalLineColor );
			
			Utilities.Draw3DLine( new UnityEngine.Vector3( rLast.xMin, highlight, rLast.yMax ), new UnityEngine.Vector3( rLast.xMin + HighlightBoxLength, highlight, rLast.yMax ), horizontalLineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( rLast.xMax - HighlightBoxLength, highlight, rLast.yMax ), new UnityEngine.Vector3( rLast.xMax, highlight, rLast.yMax ), horizontalLineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( rLast.xMin, highlight, rLast.yMax ), new UnityEngine.Vector3( rLast.xMin, highlight - HighlightBoxHeight, rLast.yMax ), horizontalLineColor );
			
			Utilities.Draw3DLine( new UnityEngine.Vector3( rLast.xMin, highlight, rLast.yMin ), new UnityEngine.Vector3( rLast.xMin, highlight, rLast.yMin + HighlightBoxLength ), horizontalLineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( rLast.xMin, highlight, rLast.yMax - HighlightBoxLength ), new UnityEngine.Vector3( rLast.xMin, highlight, rLast.yMax ), horizontalLineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( rLast.xMax, highlight, rLast.yMax ), new UnityEngine.Vector3( rLast.xMax, highlight - HighlightBoxHeight, rLast.yMax ), horizontalLineColor );
			
			Utilities.Draw3DLine( new UnityEngine.Vector3( rLast.xMax, highlight, rLast.yMin ), new UnityEngine.Vector3( rLast.xMax, highlight, rLast.yMin + HighlightBoxLength ), horizontalLineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( rLast.xMax, highlight, rLast.yMax - HighlightBoxLength ), new UnityEngine.Vector3( rLast.xMax, highlight, rLast.yMax ), horizontalLineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( rLast.xMax, highlight, rLast.yMin ), new UnityEngine.Vector3( rLast.xMax, highlight - HighlightBoxHeight, rLast.yMin ), horizontalLineColor );
		}

	}

	/// <summary>
	/// Draws a boxed X centred on the last layer's Position2D, at the same height as the top
	/// bracket. It expects at least one layer.
	/// </summary>
	public void DrawEasyMark() {

		GearPart last = _gearParts[ _gearParts.Length - 1 ];

		var highlight = last.Depth * DepthGap + 0.55f;
		
		// Level 1 draws one magenta square with diagonals, of half-size 0.6.
		if ( _easyLevel == 1 ) {
			UnityEngine.Color powerGearlineColor = UnityEngine.Color.magenta;
			var offsetSize = 0.6f;
			UnityEngine.Rect r = new UnityEngine.Rect ( last.Position2D.x - offsetSize, last.Position2D.y - offsetSize, offsetSize * 2.0f, offsetSize * 2.0f );
			Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMin ), new UnityEngine.Vector3( r.xMax, highlight, r.yMin ), powerGearlineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMax ), new UnityEngine.Vector3( r.xMax, highlight, r.yMax ), powerGearlineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMin ), new UnityEngine.Vector3( r.xMin, highlight, r.yMax ), powerGearlineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMax, highlight, r.yMin ), new UnityEngine.Vector3( r.xMax, highlight, r.yMax ), powerGearlineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMin ), new UnityEngine.Vector3( r.xMax, highlight, r.yMax ), powerGearlineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMax ), new UnityEngine.Vector3( r.xMax, highlight, r.yMin ), powerGearlineColor );
		} else {
			// Every other level draws cyan squares of half-size 0.9 and 0.75, so levels 0 and 2
			// look the same.
			UnityEngine.Color powerGearlineColor = UnityEngine.Color.cyan;
			var offsetSize = 0.9f;
			UnityEngine.Rect r = new UnityEngine.Rect ( last.Position2D.x - offsetSize, last.Position2D.y - offsetSize, offsetSize * 2.0f, offsetSize * 2.0f );
			Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMin ), new UnityEngine.Vector3( r.xMax, highlight, r.yMin ), powerGearlineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMax ), new UnityEngine.Vector3( r.xMax, highlight, r.yMax ), powerGearlineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMin ), new UnityEngine.Vector3( r.xMin, highlight, r.yMax ), powerGearlineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMax, highlight, r.yMin ), new UnityEngine.Vector3( r.xMax, highlight, r.yMax ), powerGearlineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMin ), new UnityEngine.Vector3( r.xMax, highlight, r.yMax ), powerGearlineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMax ), new UnityEngine.Vector3( r.xMax, highlight, r.yMin ), powerGearlineColor );
			
			// From level 3 up, an extra square of half-size 0.825 is drawn between the outer two.
			if ( 3 <= _easyLevel ) {
				offsetSize = 0.825f;
				r = new UnityEngine.Rect ( last.Position2D.x - offsetSize, last.Position2D.y - offsetSize, offsetSize * 2.0f, offsetSize * 2.0f );
				Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMin ), new UnityEngine.Vector3( r.xMax, highlight, r.yMin ), powerGearlineColor );
				Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMax ), new UnityEngine.Vector3( r.xMax, highlight, r.yMax ), powerGearlineColor );
				Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMin ), new UnityEngine.Vector3( r.xMin, highlight, r.yMax ), powerGearlineColor );
				Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMax, highlight, r.yMin ), new UnityEngine.Vector3( r.xMax, highlight, r.yMax ), powerGearlineColor );
				Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMin ), new UnityEngine.Vector3( r.xMax, highlight, r.yMax ), powerGearlineColor );
				Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMax ), new UnityEngine.Vector3( r.xMax, highlight, r.yMin ), powerGearlineColor );
			}

			offsetSize = 0.75f;
			r = new UnityEngine.Rect ( last.Position2D.x - offsetSize, last.Position2D.y - offsetSize, offsetSize * 2.0f, offsetSize * 2.0f );
			Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMin ), new UnityEngine.Vector3( r.xMax, highlight, r.yMin ), powerGearlineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMax ), new UnityEngine.Vector3( r.xMax, highlight, r.yMax ), powerGearlineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMin ), new UnityEngine.Vector3( r.xMin, highlight, r.yMax ), powerGearlineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMax, highlight, r.yMin ), new UnityEngine.Vector3( r.xMax, highlight, r.yMax ), powerGearlineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMin ), new UnityEngine.Vector3( r.xMax, highlight, r.yMax ), powerGearlineColor );
			Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMax ), new UnityEngine.Vector3( r.xMax, highlight, r.yMin ), powerGearlineColor );
				
			// From level 3 up, a fourth square of half-size 0.675 is drawn inside the 0.75 one.
			if ( 3 <= _easyLevel ) {
				offsetSize = 0.675f;
				r = new UnityEngine.Rect ( last.Position2D.x - offsetSize, last.Position2D.y - offsetSize, offsetSize * 2.0f, offsetSize * 2.0f );
				Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMin ), new UnityEngine.Vector3( r.xMax, highlight, r.yMin ), powerGearlineColor );
				Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMax ), new UnityEngine.Vector3( r.xMax, highlight, r.yMax ), powerGearlineColor );
				Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMin ), new UnityEngine.Vector3( r.xMin, highlight, r.yMax ), powerGearlineColor );
				Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMax, highlight, r.yMin ), new UnityEngine.Vector3( r.xMax, highlight, r.yMax ), powerGearlineColor );
				Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMin ), new UnityEngine.Vector3( r.xMax, highlight, r.yMax ), powerGearlineColor );
				Utilities.Draw3DLine( new UnityEngine.Vector3( r.xMin, highlight, r.yMax ), new UnityEngine.Vector3( r.xMax, highlight, r.yMin ), powerGearlineColor );
			}
		}
	}


	/// <summary>
	/// Forwards Detach to each layer in order; this class keeps no other state to release.
	/// </summary>
	public void Detach() {
		foreach ( GearPart gearPart in _gearParts ) {
			gearPart.Detach();
		}
	}

	/// <summary>
	/// Hit testing for this gear uses the outer radius of the layers.
	/// </summary>
	public override bool IsIncluded( UnityEngine.Vector2 v, int depth ) {
		return this.IsIncludedByRadiusOuter( v, depth );
	}

	/// <summary>
	/// Only layers at exactly the given depth are tested. The first layer whose centre is strictly
	/// closer than its RadiusOuter returns true.
	/// </summary>
	public bool IsIncludedByRadiusOuter( UnityEngine.Vector2 v, int depth ) {
		foreach ( GearPart gearPart in _gearParts ) {
			if ( gearPart.Depth == depth ) {
				var d = UnityEngine.Vector2.Distance( v, gearPart.Position2D );
				if ( d < gearPart.RadiusOuter ) {
					return true;
				}
			}
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Collects layers at the given depth whose circle of Radius overlaps a circle of the given
	/// radius, with 0.5% slack. For example, Radius 2 and radius 1 give a limit of 3.015, so
	/// centres 3.01 apart still count.
	/// </summary>
	public System.Collections.Generic.List<GearPart> PickupPartByRadius( UnityEngine.Vector2 v, int depth, float radius ) {
		var gearParts = new System.Collections.Generic.List<GearPart>();
		foreach ( GearPart gearPart in _gearParts ) {
			if ( gearPart.Depth != depth ) {
				continue;
			}

			var d = UnityEngine.Vector2.Distance( v, gearPart.Position2D );
			if ( d < (gearPart.Radius + radius) * 1.005f) {
				gearParts.Add( gearPart );
			}
		}
		return gearParts;
	}
	
	/// <summary>
	/// Same test as PickupPartByRadius, but it uses RadiusOuter on both sides.
	/// </summary>
	public System.Collections.Generic.List<GearPart> PickupPartByRadiusOuter( UnityEngine.Vector2 v, int depth, float radiusOuter ) {
		var gearParts = new System.Collections.Generic.List<GearPart>();
		foreach ( GearPart gearPart in _gearParts ) {
			if ( gearPart.Depth != depth ) {
				continue;
			}

			var d = UnityEngine.Vector2.Distance( v, gearPart.Position2D );
			if ( d < (gearPart.RadiusOuter + radiusOuter) * 1.005f) {
				gearParts.Add( gearPart );
			}
		}
		return gearParts;
	}

	/// <summary>
	/// このパーツ内で登場するDepthの最大値を返す。
	/// </summary>
	public override int GetHighestDepth() {
		// Relies on the Depth setter placing layer i at Depth + i. For example, Depth 5 with three
		// layers gives 7. With zero layers it gives Depth - 1.
		return this.Depth + _gearParts.Length - 1;
	}

	/// <summary>
	/// Joins every layer's Nexts into one array in layer order. A part that appears under several
	/// layers appears more than once.
	/// </summary>
	public GearPart[] GetAllNextGearParts() {
		var result = new System.Collections.Generic.List<GearPart>();
		foreach ( GearPart gearPart in _gearParts ) {
			result.AddRange( gearPart.Nexts );
		}
		return result.ToArray();
	}
}
