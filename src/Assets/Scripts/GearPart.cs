/*
 * Models one toothed ring of a gear as a node in a two-way mesh graph. Each part keeps its radii,
 * tooth count, accumulated rotation in teeth and a list of meshed neighbours. Rotation, fitting,
 * spring activation, spring search and load checks all walk that graph depth first. Each walk
 * passes on to this part's neighbours and then to the neighbours of sibling parts on the same
 * parent gear. A part is marked as visited by stamping it with Spring.TickCounter, so the counter
 * must change between walks or later walks stop at once. Half gears only let motion or fitting
 * through when the _OffsetAngleForHalf test falls outside 50–130 degrees.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

///
/// GearPart
///
public abstract class GearPart
{
	#region フィールド

	/// <summary>
	/// Owning gear; position is read from it and rotation is written back to it.
	/// </summary>
	protected Gear _parentGear;
	protected GearPartKind _kind;
	protected float _radiusInner;
	protected float _radiusOuter;
	protected float _radiusTolerance;
	protected int _numberOfTeeth;
	/// <summary>
	/// Rotation history in tooth units; the fitting math uses its fractional part as the tooth
	/// phase.
	/// </summary>
	protected float _accumulatedTeeth;
	/// <summary>
	/// Layer index; it sets the drawing height and picks the sign for parts of a ReverseGear.
	/// </summary>
	protected int _depth;
	/// <summary>
	/// Set from the sign of the last degree delta: -1 for a positive delta, 1 for a negative one, 0
	/// for none.
	/// </summary>
	protected int _cw;
	/// <summary>
	/// Visit stamp; equal to Spring.TickCounter means the current walk has already reached this
	/// part.
	/// </summary>
	private uint _tick;
	/// <summary>
	/// Sign (-1 or 1) worked out per sibling in CheckTeethRecursively and reused when recursing.
	/// </summary>
	private float _rotateFactor;
	/// <summary>
	/// Planned tooth delta stored by CheckTeethRecursively and compared when a walk reaches this
	/// part again.
	/// </summary>
	private float _checkTeeth;
	/// <summary>
	/// Meshed neighbours; AddNext keeps links two-way without duplicates, and Detach removes both
	/// directions.
	/// </summary>
	protected List<GearPart> _nexts = new List<GearPart> ();

	#endregion

	/// <summary>
	/// 同系統のGearPartかどうか
	/// </summary>
	/// <param name="part">判定するGearPart</param>
	public abstract bool IsFamily (GearPart part);

	#region 初期化

	/// <param name='parentGear'>親のギア</param>
	/// <param name='depth'>深度</param>
	public GearPart (Gear parentGear, int depth)
	{
		//パラメータ代入
		_parentGear = parentGear;
		_depth = depth;
	}

	#endregion

	#region プロパティメソッド

	/// <summary>
	/// ギアの親
	/// </summary>
	public Gear ParentGear
	{
		get {
			return _parentGear;
		}
		set {
			_parentGear = value;
		}
	}

	/// <summary>
	/// 負荷量
	/// </summary>
	public float CheckTeeth {
		get {
			return _checkTeeth;
		}
	}
	
	/// <summary>
	/// 種類
	/// </summary>
	public GearPartKind Kind {
		get{ return _kind; }
	}

	/// <summary>
	/// 位置
	/// </summary>
	public Vector2 Position2D {
		get { return _parentGear.Position2D; }
	}

	/// <summary>
	/// ギアの半径
	/// </summary>
	public float Radius {
		// Mean of inner and outer radius, used as the pitch radius. Example: 3.860116 and 4.266962
		// give 4.063539.
		get { return ((_radiusInner + _radiusOuter) * 0.5f); }
	}

	/// <summary>
	/// 内側のギアの半径
	/// </summary>
	public float RadiusInner {
		get { return _radiusInner; }
	}

	/// <summary>
	/// 外側のギアの半径
	/// </summary>
	public float RadiusOuter {
		get { return _radiusOuter; }
	}

	/// <summary>
	/// 歯の判定の公差
	/// </summary>
	public float RadiusTolerance {
		get{ return _radiusTolerance; }
	}

	/// <summary>
	/// 歯の数
	/// </summary>
	public int NumberOfTeeth {
		get { return _numberOfTeeth; }
	}

	/// <summary>
	/// 次のギア
	/// </summary>
	public List<GearPart> Nexts {
		get{ return _nexts; }
	}

	/// <summary>
	/// 回転履歴
	/// </summary>
	public float AccumulatedTeeth {
		get {
			return _accumulatedTeeth;
		}
		set {
			_accumulatedTeeth = value;
		}
	}
	
	/// <summary>
	/// 深さ
	/// </summary>
	public int Depth {
		get {
			return _depth;
		}
		set {
			_depth = value;
		}
	}
	
	/// <summary>
	/// XZ平面でのRect
	/// </summary>
	public Rect Box {
		get {
			// Square of side 2 × outer radius centred on the gear. Example: outer 2 at (5,3) gives
			// Rect(3,1,4,4).
			return new Rect(-_radiusOuter + _parentGear.Position2D.x,
					-_radiusOuter + _parentGear.Position2D.y,
					_radiusOuter * 2.0f,
					_radiusOuter * 2.0f);
		}
	}

	/// <summary>
	/// 回転方向（-1:左、0:停止、1:右）
	/// </summary>
	public int CW {
		get {
			return _cw;
		}
	}

	#endregion

	#region シリアライズ

	/// <summary>
	/// JSONからのデコード
	/// </summary>
	/// <param name='ht'>
	/// JSON Hash
	/// </param>
	public virtual void DecodeFrom (Hashtable ht)
	{
		//回転履歴
		_accumulatedTeeth = System.Convert.ToSingle (ht ["AccumulatedTeeth"]);
	}

	/// <summary>
	/// JSONへのエンコード
	/// </summary>
	/// <param name='ht'>
	/// JSON Hash
	/// </param>
	public virtual void EncodeTo (Hashtable ht)
	{
		//回転履歴
		ht.Add ("AccumulatedTeeth", _accumulatedTeeth);
	}

	#endregion

	#region メソッド

	/// <summary>
	/// 次のギアを追加
	/// </summary>
	/// <param name="item">次のギア</param>
	public void AddNext (GearPart item)
	{
		// The reference check makes the call idempotent. It also ends the mutual call on the next
		// lines: A adds B, then B adds A, then A finds B already listed and returns.
		foreach (GearPart part in _nexts) {
			if (part == item)
				return;
		}
		_nexts.Add (item); //追加
		item.AddNext (this); //追加したギアにも追加
	}

	/// <summary>
	/// 他のギアと繋がっているかどうか
	/// </summary>
	public bool IsConnected ()
	{
		return (0 < _nexts.Count);
	}

	/// <summary>
	/// 第１引数のGearPartからの角度に適合させる
	/// <para>適合度の値が返る</para>
	/// <para>※回転する</para>
	/// </summary>
	/// <param name='from'>
	/// 基準となるGearPart
	/// </param>
	/// <param name='reverse'>
	/// 回転方向を逆にする場合はtrue
	/// </param>
	public float FitTeethFrom (GearPart from, bool reverse = false)
	{
		if (this == from) {
			return 0.0f;
		}

		float deviation = 0.0f;
		// Direction from the source part to this part; both phases below are measured along this
		// line.
		float angle = Utilities.GetAngle (from.Position2D, Position2D);
	
		// Source tooth phase at the contact direction: accumulated teeth minus the angle in teeth.
		// C# % keeps the sign, so the empty loop adds 1 until the phase is in [0,1).
		float calculatedTeethFrom = (from._accumulatedTeeth - angle / (360.0f / from._numberOfTeeth)) % 1.0f;
		for (; calculatedTeethFrom < 0.0f; calculatedTeethFrom++) {
		}
		// This part's phase in the opposite direction (angle − 180), normalised the same way.
		float calculatedTeethTo = ((_accumulatedTeeth - (angle - 180.0f) / (360.0f / _numberOfTeeth)) % 1.0f);
		for (; calculatedTeethTo < 0.0f; calculatedTeethTo++) {
		}
	
		//角度計算
		deviation = (0.5f - calculatedTeethFrom - calculatedTeethTo) % 1.0f;
		for (; deviation < 0; deviation++) {
		}
	
		// Folds the value into (−0.5, 0.5] so the smallest correction is used. Example: 0.8
		// becomes −0.2, which on 24 teeth turns the gear by −3 degrees.
		if (0.5f < deviation) {
			deviation--;
		}
	
		//回転
		if (_parentGear is EachGear) {
			(_parentGear as EachGear).GearRotation (this, TeethToDegree (deviation));
		} else {
			if (!reverse) {
				// Turns the whole parent gear, so every sibling part shares the same correction.
				_parentGear.Rotation += TeethToDegree (deviation);
			} else {
				_parentGear.Rotation -= TeethToDegree (deviation);
			}
		}
	
		// The result is in teeth; UpdateRotateFrom_Sub subtracts it from the delta it passes on.
		return deviation;
	}

	/// <summary>
	/// 第１引数のGearPartを起点に回転開始
	/// </summary>
	/// <param name='from'>
	/// 期準となるGearPart
	/// </param>
	public void FitTeethFromRecursively (GearPart from)
	{
		// Already visited in this walk; this keeps cycles in the graph from recursing forever.
		if (Spring.TickCounter == _tick) {
			return;
		}
		// EachGear stamps only this part, which matches GearRotation turning a single part. Other
		// gears stamp every sibling because they share one Rotation.
		if (_parentGear is EachGear) {
			_tick = Spring.TickCounter;
		} else {
			foreach (GearPart basePart in _parentGear.GearParts) {
				basePart._tick = Spring.TickCounter;
			}
		}
	
		//GearPartが適合していれば回転開始
		if (!IsFamily (from))
			return;
		// The stamp is set before the family test, so a part that fails the test is still skipped
		// later in the same walk.
		FitTeethFrom (from);
	
		// Neighbours are visited first, then the next loop reaches neighbours of sibling parts
		// that turn with this gear.
		foreach (GearPart part1 in _nexts) {
			if (part1 == from) { continue; }
			part1.FitTeethFromRecursively (this);
		}
		foreach (GearPart part1 in _parentGear.GearParts) {
			if (part1 == this) { continue; }
			foreach (GearPart part2 in part1.Nexts) {
				part2.FitTeethFromRecursively (part1);
			}
		}
	}
		
	/// <summary>
	/// ロールされているトルクの強さをSpringの有無で変更
	/// </summary>
	public void ActivateSpringRoot (GearPart fromPart, bool active)
	{
	
		if (Spring.TickCounter == _tick) {
			return;
		}
		if (_parentGear is EachGear) {
			_tick = Spring.TickCounter;
		} else {
			foreach (GearPart basePart in _parentGear.GearParts) {
				basePart._tick = Spring.TickCounter;
			}
		}
		// Deactivating clears the last rotation delta on every gear reached.
		if (!active) {
			_parentGear.LastDeltaDegreeAngle = 0f;
		}
		// Springs store the new state and play or pause their audio only when an audio source
		// exists and its state differs.
		if (_parentGear is Spring) {
			(_parentGear as Spring).IsActivated = active;
		
			if (active && _parentGear.gameObject.audio && !_parentGear.gameObject.audio.isPlaying) {
				_parentGear.gameObject.audio.Play ();
			} else if (!active && _parentGear.gameObject.audio && _parentGear.gameObject.audio.isPlaying) {
				_parentGear.gameObject.audio.Pause ();
			}
		}
	
		foreach (GearPart part1 in _nexts) {
			if (part1 == fromPart) { continue; }
			part1.ActivateSpringRoot (this, active);
		}
		foreach (GearPart part1 in _parentGear.GearParts) {
			if (part1 == this) { continue; }
			foreach (GearPart part2 in part1.Nexts) {
				part2.ActivateSpringRoot (part1, active);
			}
		}
	}
	
	/// <summary>
	/// 自分のギアの最大トルクを起点に後続にSpringがあるか
	/// </summary>
	/// <param name='from'>Tickのリセット用</param>
	public bool HasSpringRoot (GearPart from)
	{
		// A revisit counts as not found, so cycles return false. Parts after the first Spring
		// found keep their old stamp because the search returns early.
		if (Spring.TickCounter == _tick) {
			return false;
		}
		if (_parentGear is EachGear) {
			_tick = Spring.TickCounter;
		} else {
			foreach (GearPart basePart in _parentGear.GearParts) {
				basePart._tick = Spring.TickCounter;
			}
		}
		if (_parentGear is Spring) {
			return true;
		}
	
		foreach (GearPart part1 in _nexts) {
			if (part1 == from) { continue; }
			if (part1.HasSpringRoot (this)) { return true; }
		}
		foreach (GearPart part1 in _parentGear.GearParts) {
			if (part1 == this) { continue; }
			foreach (GearPart part2 in part1.Nexts) {
				if (part2.HasSpringRoot (part1)) { return true; }
			}
		}
		return false;
	}
	/// <summary>
	/// 半ギア用にフラグ修正した HasSpringRoot
	/// </summary>
	private bool HasSpringRootConsideringHalfGear_Sub (GearPart from)
	{
		// Same spread as HasSpringRoot, but it does no stamping itself; the public caller stamps
		// before calling it.
		foreach (GearPart part1 in _nexts) {
			if (part1 == from) { continue; }
			if (part1.HasSpringRootConsideringHalfGear (this)) { return true; }
		}
		foreach (GearPart part1 in _parentGear.GearParts) {
			if (part1 == this) { continue; }
			foreach (GearPart part2 in part1.Nexts) {
				if (part2.HasSpringRootConsideringHalfGear (part1)) { return true; }
			}
		}
		return false;
	}
	public bool HasSpringRootConsideringHalfGear (GearPart from)
	{
		if (Spring.TickCounter == _tick) {
			return false;
		}
		//アクティブでなければ処理無し
		if (!ParentGear.gameObject.active) {
			return false;
		}
		if (_parentGear is EachGear) {
			_tick = Spring.TickCounter;
		} else {
			foreach (GearPart basePart in _parentGear.GearParts) {
				basePart._tick = Spring.TickCounter;
			}
		}
		if (_parentGear is Spring) {
			return true;
		}
	
		//子供のどちらかが半ギアかどうか
		if (from == null) {
			return HasSpringRootConsideringHalfGear_Sub (null);
		} else {
			//自身が半ギアかどうか
			if (!(this is GearPart_Half)) {
				//相手が半ギアかどうか
				if (!(from is GearPart_Half)) {
					return HasSpringRootConsideringHalfGear_Sub (from);
				} else {
					// The offset is in [0,180). The band 50–130 around 90 blocks the link, while
					// for example 30 or 150 lets it through.
					float offset = _OffsetAngleForHalf (from, this);
					if (130.0f < offset || offset < 50.0f) {
						return HasSpringRootConsideringHalfGear_Sub (from);
					}
				}
			} else {
				//相手が半ギアかどうか
				if (!(from is GearPart_Half)) {
					float offset = _OffsetAngleForHalf (this, from);
					if (130.0f < offset || offset < 50.0f) {
						return HasSpringRootConsideringHalfGear_Sub (from);
					}
				} else {
					// When both parts are half gears, the angle must pass from both sides.
					float offset1 = _OffsetAngleForHalf (from, this);
					if (130.0f < offset1 || offset1 < 50.0f) {
						float offset2 = _OffsetAngleForHalf (this, from);
						if (130.0f < offset2 || offset2 < 50.0f) {
							return HasSpringRootConsideringHalfGear_Sub (from);
						}
					}
				}
			}
		}
		//発見できずの場合（自身が半ギアで相手が不統合）
		return false;
	}
		
	/// <summary>
	/// 切り離し
	/// </summary>
	public void Detach ()
	{
		// Removes this part from each neighbour's list and then clears its own, so no one-sided
		// links are left.
		foreach (GearPart part in _nexts) {
			part._nexts.Remove (this);
		}
		_nexts.Clear ();
	}

	/// <summary>
	/// 指定したギアのパーツと繋がっているかどうか
	/// </summary>
	public bool IsCirculationTo (GearPart fromPart, GearPart targetPart, List<GearPart> visited = null)
	{
		// Depth-first search for a path to targetPart. The visited list is shared through the
		// recursion so each part is expanded once, and the part just come from is skipped.
		if (this == targetPart) {
			return true;
		}
		if (visited == null) {
			visited = new List<GearPart> ();
		}
		visited.Add (this);
		foreach (GearPart part in _nexts) {
			if (part == fromPart || visited.Contains (part)) {
				continue;
			}
			if (part == targetPart) {
				return true;
			}
			if (part.IsCirculationTo (this, targetPart, visited)) {
				return true;
			}
		}
		return false;
	}

	#endregion

	#region デバック
	
	private void Draw3DBoxLineWithX (Vector3 pos, float lineLength, Color color)
	{
		// Square of side lineLength in the XZ plane at height pos.y, drawn with both diagonals.
		Rect rect = new Rect (pos.x - lineLength * 0.5f, pos.z - lineLength * 0.5f,
			lineLength, lineLength);
		Utilities.Draw3DLine (new Vector3 (rect.xMin, pos.y, rect.yMin), new Vector3 (rect.xMax, pos.y, rect.yMin), color);
		Utilities.Draw3DLine (new Vector3 (rect.xMin, pos.y, rect.yMax), new Vector3 (rect.xMax, pos.y, rect.yMax), color);
		Utilities.Draw3DLine (new Vector3 (rect.xMin, pos.y, rect.yMin), new Vector3 (rect.xMin, pos.y, rect.yMax), color);
		Utilities.Draw3DLine (new Vector3 (rect.xMax, pos.y, rect.yMin), new Vector3 (rect.xMax, pos.y, rect.yMax), color);
		Utilities.Draw3DLine (new Vector3 (rect.xMin, pos.y, rect.yMin), new Vector3 (rect.xMax, pos.y, rect.yMax), color);
		Utilities.Draw3DLine (new Vector3 (rect.xMax, pos.y, rect.yMin), new Vector3 (rect.xMin, pos.y, rect.yMax), color);
	}


	/// <summary>
	/// 歯車の関連性を描く（デバック用）
	/// </summary>
	public void DrawRelationship ()
	{
		// Lifted by the layer height plus 0.6 so the lines sit above the gear.
		Vector3 pFrom = new Vector3 (Position2D.x, Depth * Part.DepthGap + 0.6f, Position2D.y);
		Vector3 pTo = new Vector3 ();
		foreach (GearPart part in _nexts) {
			pTo.x = part.Position2D.x;
			pTo.y = part.Depth * Part.DepthGap + 0.6f;
			pTo.z = part.Position2D.y;
			// Green when the teeth fit according to IsFittedTeethTo, red otherwise.
			Color color = IsFittedTeethTo (part) ? Color.green : Color.red;
			Utilities.Draw3DLine (pFrom, pTo, color);
			Draw3DBoxLineWithX (pFrom, 0.2f, color);
		}
	}
	#endregion

	#region ユーティリティ

	/// <summary>
	/// 歯の数で回転量を求める
	/// </summary>
	/// <returns>回転量（単位:degree）</returns>
	/// <param name='delta'>回転量（単位:歯車の数ベース）</param>
	public float TeethToDegree (float delta)
	{
		// Example: 0.5 teeth on a 24-tooth part gives 7.5 degrees.
		return (delta * 360.0f / NumberOfTeeth);
	}

	/// <summary>
	/// 回転量から歯の数を求める
	/// </summary>
	/// <returns>回転量（単位:歯車の数ベース）</returns>
	/// <param name='delta'>回転量（単位:degree）</param>
	public float DegreeToTeeth (float delta)
	{
		// Inverse of TeethToDegree. Example: 15 degrees on 24 teeth gives 1 tooth.
		return (delta * NumberOfTeeth / 360.0f);
	}

	/// <summary>
	/// フラグ取得用（半ギア判定に用いる）
	/// </summary>
	protected float _OffsetAngleForHalf (GearPart halfGear, GearPart targetGear)
	{
		// Direction to the target relative to the half gear's own rotation. The loops bring it
		// into [0,360], then % 180 folds both halves together. Example: angle 200 and rotation 10
		// give 190, then 10.
		float angle = Utilities.GetAngle (halfGear.Position2D, targetGear.Position2D);
		float span = angle - halfGear.ParentGear.Rotation;
		for (; span < 0.0f; span += 360) {
		}
		for (; 360 < span; span -= 360) {
		}
		span %= 180;
		return span;
	}

	/// <summary>
	/// 回転処理用
	/// </summary>
	/// <param name='from'>
	/// 途中経過変数
	/// </param>
	/// <param name='flagCorrect'>
	/// 角度矯正のありなし
	/// </param>
	/// <param name='gp'>
	/// [参照]更新する対象
	/// </param>
	/// <param name='deltaDegreeAngle'>
	/// 角度変化量
	/// </param>
	private void UpdateRotateFrom_Sub_Sub (GearPart from, bool flagCorrect,
		                                      GearPart gp, float deltaDegreeAngle)
	{
		// Direction is copied to each part, but on a ReverseGear every sibling other than this
		// part gets the opposite sign.
		gp._cw = (_parentGear is ReverseGear && gp != this) ? -_cw : _cw;
	
		// A meshed neighbour normally turns the opposite way (-1). On a ReverseGear with a source,
		// parts on the source's depth get -1 and the others +1.
		float rotateFactor = from == null || !(_parentGear is ReverseGear) ? -1
			      : (from.Depth == gp.Depth ? -1 : 1)/* 反対ギアは正負逆 */;
		foreach (GearPart p2 in gp.Nexts) {
			if (p2 != from) {
				// Neighbours get the delta in gp's teeth, since meshed parts move equal tooth
				// counts. Example: 15 degrees on 24 teeth is 1 tooth, which a 12-tooth neighbour
				// receives as −1, that is −30 degrees.
				p2.UpdateRotationFrom (gp, rotateFactor * gp.DegreeToTeeth (deltaDegreeAngle), flagCorrect);
			}
		}
	}

	/// <summary>
	/// 回転処理用
	/// </summary>
	/// <param name='from'>
	/// 途中経過変数
	/// </param>
	/// <param name='deltaTeethAngle'>
	/// 角度変化量
	/// </param>
	/// <param name='flagCorrect'>
	/// 角度矯正のありなし
	/// </param>
	private void UpdateRotateFrom_Sub (GearPart from, float deltaTeethAngle, bool flagCorrect)
	{
		// Visit stamp, as in the other walks, so each gear turns once per tick.
		if (Spring.TickCounter == _tick) {
			return;
		}
		if (_parentGear is EachGear) {
			_tick = Spring.TickCounter;
		} else {
			foreach (GearPart basePart in _parentGear.GearParts) {
				basePart._tick = Spring.TickCounter;
			}
		}
		float deltaDegreeAngle = TeethToDegree (deltaTeethAngle);
		
		if (_parentGear is ReverseGear) {
			(_parentGear as ReverseGear).FromGearPart = from;
		}
		//回転
		if (_parentGear is EachGear) {
			(_parentGear as EachGear).GearRotation (this, -deltaDegreeAngle);
		} else {
			// A positive tooth delta lowers Rotation.
			_parentGear.Rotation -= deltaDegreeAngle;
		}
		_parentGear.LastDeltaDegreeAngle = deltaDegreeAngle;

		// FitTeethFrom snaps the gear to the source and returns its deviation. Subtracting it
		// makes the passed-on delta equal the net turn. Example: delta 1 with deviation 0.1 passes
		// on 0.9.
		if (flagCorrect && from != null) {
			// 既に角度はかわったGearを回しているので少し余分に加算してゆらぎを矯正する
			float offsetTeeth = FitTeethFrom (from);
			deltaTeethAngle -= offsetTeeth;
			deltaDegreeAngle = TeethToDegree (deltaTeethAngle);
		}
		if (0f < deltaDegreeAngle) { _cw = -1; } else if (deltaDegreeAngle < 0) { _cw = 1; } else { _cw = 0;}
		
		// EachGear passes motion only through this part; other gears pass it through every sibling
		// part.
		if (_parentGear is EachGear) {
			UpdateRotateFrom_Sub_Sub (from, flagCorrect, this, deltaDegreeAngle);
		} else {
			foreach (GearPart part1 in _parentGear.GearParts) {
				UpdateRotateFrom_Sub_Sub (from, flagCorrect, part1, deltaDegreeAngle);
			}
		}
	}

	/// <summary>
	/// 引数のGearを起点に回転処理
	/// </summary>
	/// <param name='from'>
	/// 回転処理を受けたGear
	/// </param>
	/// <param name='deltaTeethAngle'>
	/// 角度変化量
	/// </param>
	/// <param name='flagCorrect'>
	/// 角度矯正のありなし
	/// </param>
	public virtual void UpdateRotationFrom (GearPart from, float deltaTeethAngle, bool flagCorrect)
	{
		//アクティブでなければ処理無し
		if (!ParentGear.gameObject.active) {
			return;
		}
		//半ギアの影響を考慮に入れる
		//自身が半ギアかどうか
		if (!(this is GearPart_Half)) {
			//相手が半ギアかどうか
			if (!(from is GearPart_Half)) {
				// Neither side is a half gear, so motion always passes. A null source also takes
				// this branch when this part is not a half gear.
				UpdateRotateFrom_Sub (from, deltaTeethAngle, flagCorrect);
			} else {
				float offset = _OffsetAngleForHalf (from, this);
				// When the half-gear test blocks the link, nothing rotates and motion stops at
				// this part.
				if (130.0f < offset || offset < 50.0f) {
					UpdateRotateFrom_Sub (from, deltaTeethAngle, flagCorrect);
				}
			}
		} else {
			//相手が半ギアかどうか
			if (!(from is GearPart_Half)) {
				float offset = _OffsetAngleForHalf (this, from);
				if (130.0f < offset || offset < 50.0f) {
					UpdateRotateFrom_Sub (from, deltaTeethAngle, flagCorrect);
				}
			} else {
				float offset1 = _OffsetAngleForHalf (from, this);
				if (130.0f < offset1 || offset1 < 50.0f) {
					float offset2 = _OffsetAngleForHalf (this, from);
					if (130.0f < offset2 || offset2 < 50.0f) {
						UpdateRotateFrom_Sub (from, deltaTeethAngle, flagCorrect);
					}
				}
			}
		}
	}

	/// <summary>
	/// 回転単位を確認することを目的とする
	/// <comment>これだけでは単位変わるギアに対して対応出来ない</comment>
	/// <comment>あくまでも優先度的にでこぼこを緩和する処理</comment>
	/// </summary>
	/// <returns>
	/// 成否
	/// </returns>
	/// <param name='from'>
	/// 自身のひとつ前のGear
	/// </param>
	/// <param name='willDeltaTeethAngle'>
	/// あとで回転予定の回転量
	/// </param>
	public bool CheckTeethRecursively (GearPart from, float willDeltaTeethAngle)
	{
		// On a revisit, the stored plan is compared with the caller's plan instead of recursing
		// again.
		if (Spring.TickCounter == _tick) {
			// A stored zero plan is accepted without comparison.
			if (_checkTeeth == 0f) {
				return true;
			}
			// Meshed plans should be opposite, so their sum is near zero. Example: stored 1.0 and
			// caller −0.98 give 0.02, which passes, while −0.9 gives 0.1 and fails.
			float margin = Mathf.Abs (((_checkTeeth + from._checkTeeth) / _checkTeeth));
			return (margin < 0.05f); // 5% まで許容する
		}
		if (_parentGear is EachGear) {
			_tick = Spring.TickCounter;
		} else {
			foreach (GearPart basePart in _parentGear.GearParts) {
				basePart._tick = Spring.TickCounter;
			}
		}
		float deltaDegreeAngle = TeethToDegree (willDeltaTeethAngle);
		_checkTeeth = willDeltaTeethAngle;
	
		//回転
		if (_parentGear is EachGear) {
			foreach (GearPart part2 in Nexts) {
				// Each neighbour is expected to move the negated number of teeth.
				if (part2 != from && !part2.CheckTeethRecursively (this, -willDeltaTeethAngle)) {
					return false;
				}
			}
		} else {
			foreach (GearPart part1 in _parentGear.GearParts) {
				// Same sign rule as UpdateRotateFrom_Sub_Sub, worked out for each sibling before
				// any recursion.
				part1._rotateFactor = from == null || !(_parentGear is ReverseGear) ? -1
					: (from.Depth == part1.Depth ? -1 : 1)/* 反対ギアは正負逆 */;
				// Stores each sibling's plan in its own tooth count, so later revisits compare
				// like units.
				part1._checkTeeth = - part1._rotateFactor * part1.DegreeToTeeth (deltaDegreeAngle);
			}
			foreach (GearPart part1 in _parentGear.GearParts) {
				foreach (GearPart part2 in part1.Nexts) {
					// Returns false on the first mismatch found anywhere downstream.
					if (part2 != from && !part2.CheckTeethRecursively (part1, part1._rotateFactor * part1.DegreeToTeeth (deltaDegreeAngle))) {
						return false;
					}
				}
			}
		}
		return true;
	}

	private bool _IsFitedTeethTo_Sub (GearPart to)
	{
		// Uses the same phase method as FitTeethFrom, but tests the result instead of rotating.
		float angle = Utilities.GetAngle (Position2D, to.Position2D);
	
		//計算領域
		float calculatedTeethFrom = (_accumulatedTeeth - angle / (360.0f / _numberOfTeeth)) % 1.0f;
		float calculatedTeethTo = ((to._accumulatedTeeth - (angle + 180.0f) / (360.0f / to._numberOfTeeth)) % 1.0f);
		float deviation = (calculatedTeethFrom + calculatedTeethTo - 0.5f) % 1.0f;
	
		//角度計算
		float error = Mathf.Abs (Mathf.Round (deviation) - deviation);
	
		//位置判定
		float gap = Vector2.Distance (Position2D, to.Position2D) - Radius - to.Radius;
		// The allowed phase error grows with the gap: 0.05 at gap 0 and 0.10 at the average
		// tolerance. Example: tolerances 0.06 and 0.07 with gap 0.0325 give 0.075.
		float allowedError = gap / ((RadiusTolerance + to.RadiusTolerance) * 0.5f) * 0.05f + 0.05f;
		// Also requires the gap to lie in [−0.00001, average tolerance].
		return (Mathf.Abs (error) < allowedError)
			&& (0.0f <= (gap + 0.00001f))
			&& (gap <= (RadiusTolerance + to.RadiusTolerance) * 0.5f);
	}
	/// <summary>
	/// GearPart が覆われているか
	/// </summary>
	/// <returns>
	/// 適合していればTrue、していなければFalse
	/// </returns>
	/// <param name='to'>
	/// 第一引数のGearPartにとっての子供のGearPart
	/// </param>
	public bool IsFittedTeethTo (GearPart to)
	{
		// A part never meshes with itself.
		if (this == to) {
			return false;
		}
	
		if (!(this is GearPart_Half)) {
			if (!(to is GearPart_Half)) {
				return _IsFitedTeethTo_Sub (to);
			} else {
				// When only the target is a half gear, the fit is measured from the target's side.
				float offset = _OffsetAngleForHalf (to, this);
				if (130.0f < offset || offset < 50.0f) {
					return to._IsFitedTeethTo_Sub (this);
				}
			}
		} else {
			if (!(to is GearPart_Half)) {
				float offset = _OffsetAngleForHalf (this, to);
				if (130.0f < offset || offset < 50.0f) {
					return _IsFitedTeethTo_Sub (to);
				}
			} else {
				float offset1 = _OffsetAngleForHalf (this, to);
				if (130.0f < offset1 || offset1 < 50.0f) {
					float offset2 = _OffsetAngleForHalf (to, this);
					if (130.0f < offset2 || offset2 < 50.0f) {
						return _IsFitedTeethTo_Sub (to);
					}
				}
			}
		}
		//発見できずの場合（自身が半ギアで相手が不統合）
		return false;
	}

	#endregion
}
