using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 박자 맞춰서 건드리면 기어가 리드미컬한 반응을 통해 기어의 크기가 변화되거나 이동하는 등의 리액션이 발생하는 기어
/// </summary>
public class BeatGear : Gear
{
	private AudioClip clip;
    private string _audioName = string.Empty;
    private BeatKind _kind;
    private float _beatScale = 2.5f;								// 크기가 변화되는 반응인 경우 배율 혹은 이동 거리
    private float _elasticity = 12;								// 크기나 위치가 제자리로 돌아가는 탄성
    private float[] _offsets = new float[4];					// 박자의 타이밍 시간
    private float[] _cycles = new float[4];						// 박자의 반복 주기
    private float[] _volumes = new float[] { 1, 1, 1, 0 };		// 한 사이클의 강세: 앞, 뒤, 역박자, 효과음 보조(모두 No 강세일 경우에만 효과)
    private int[] _counters = new int[4];						// 반복 타이밍을 체크하기 위한 카운터
    private float _prevRotation;
    private Vector3 _vertical = Vector3.zero;					// Bounce의 경우 동작의 구현에 필요한 세로축 포지션값

    /// <summary>
    /// 박자 첫 부분 혹은 전체의 효과음 이름
    /// </summary>
    public string AudioName
    {
        get
        {
            return _audioName;
        }
        set
        {
            _audioName = value;

            // A null or empty name loads nothing and leaves any clip loaded earlier in place.
            if (null != value && string.Empty != value)
            {
                // Resources.Load returns null when the asset is absent, so clip becomes null and
                // beats stay silent.
                clip = Resources.Load("Sounds/Effect/BeatGear/" + value, typeof(AudioClip)) as AudioClip;

                if (!clip)
                {
                    Debug.Log(value + " 사운드 클립을 찾을 수 없습니다");
                }
            }
        }
    }

    /// <summary>
    /// 박자 타입
    /// </summary>
    public BeatKind Kind
    {
        get
        {
            return _kind;
        }
        set
        {
            _kind = value;
        }
    }

    /// <summary>
    /// 크기가 변화되는 반응인 경우 배율 혹은 이동 거리
    /// </summary>
    public float BeatScale
    {
        get
        {
            return _beatScale;
        }
        set
        {
            _beatScale = value;
        }
    }

    /// <summary>
    /// 크기나 위치가 제자리로 돌아가는 탄성
    /// </summary>
    public float Elasticity
    {
        get
        {
            return _elasticity;
        }
        set
        {
            _elasticity = value;
        }
    }

    /// <summary>
    /// 박자의 타이밍 시간
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public float GetOffset(int index)
    {
        return _offsets[index];
    }

    /// <summary>
    /// 박자의 타이밍 시간
    /// </summary>
    /// <param name="index"></param>
    /// <param name="value"></param>
    public void SetOffset(int index, float value)
    {
        _offsets[index] = value;
    }

    /// <summary>
    /// 박자의 반복 주기
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public float GetCycle(int index)
    {
        return _cycles[index];
    }

    /// <summary>
    /// 박자의 반복 주기
    /// </summary>
    /// <param name="index"></param>
    /// <param name="value"></param>
    public void SetCycle(int index, float value)
    {
        _cycles[index] = value;
    }

    /// <summary>
    /// 한 사이클의 강세
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public float GetVolume(int index)
    {
        return _volumes[index];
    }

    /// <summary>
    /// 한 사이클의 강세
    /// </summary>
    /// <param name="index"></param>
    /// <param name="value"></param>
    public void SetVolume(int index, float value)
    {
        _volumes[index] = value;
    }

    /// <summary>
    /// 회전 프로퍼티
    /// </summary>
    public override float Rotation
    {
        set
        {
            base.Rotation = value;

            // Beats are checked only when the rotation value changes, so a gear that stops turning
            // never plays or reacts.
            if (_prevRotation != value)
            {
                _prevRotation = value;

                int i = 0;

                foreach (float cycle in _cycles)
                {
                    // A cycle of 0 or less turns this slot off and leaves its counter untouched. i
                    // must still advance so the indices keep matching the other arrays.
                    if (0 < cycle)
                    {
                        float offset = _offsets[i];
                        // count is the number of whole cycles since the offset, e.g. BeatCount 10,
                        // offset 1, cycle 2 gives (9/2) = 4. Before the offset it clamps to 0.
                        int count = Math.Max(0, (int)((PuzzleBase.Singleton.BeatCount - offset) / cycle));

                        // Fires only when the count advanced by exactly one. A jump of two or
                        // more, or a step back, just resyncs the counter silently. With no
                        // AudioSource or clip, the scale or bounce reaction is skipped too.
                        if (_counters[i] == count - 1 && audio && clip)
                            PlayBeat(_volumes[i]);

                        _counters[i] = count;
                    }

                    i++;
                }
            }
        }
        get
        {
            return base.Rotation;
        }
    }

	/// <summary>
	/// 블럭을 생성했을 때 MonoBehaviour가 갖는 Start()에 해당하는 초기자
	/// </summary>
	public override void Initialize()
    {
        base.Initialize();

        // Counters are sized from _offsets so each index lines up with _offsets, _cycles and
        // _volumes.
        _counters = new int[_offsets.Length];

        for (int i = 0; i < _counters.Length; i++)
            _counters[i] = 0;
    }
	
	/// <summary>
	/// 고급클래스들의 공통으로 로딩처리할 때 필요함
	/// </summary>
	/// <param name='ht'>
	/// Ht.
	/// </param>
	public override void DecodeFrom(Hashtable ht)
    {
        base.DecodeFrom(ht);

        // 디코딩만 한 것에 대해 다시 처리되기 곤란한 경우들 ...
        AudioName = Convert.ToString(ht["AudioName"]);
        // These keys have no fallback. A missing key reaches Convert as null and becomes 0, so
        // Kind falls to VerticalScale and an Elasticity of 0 never springs back.
        _kind = (BeatKind)Convert.ToInt32(ht["Kind"]);
        _beatScale = Convert.ToSingle(ht["BeatScale"]);
        _elasticity = Convert.ToSingle(ht["Elasticity"]);

        for (int i = 0; i < _offsets.Length; i++)
        {
            _offsets[i] = ht.ContainsKey("BO" + i) ? Convert.ToSingle(ht["BO" + i]) : 0;
            _cycles[i] = ht.ContainsKey("BC" + i) ? Convert.ToSingle(ht["BC" + i]) : 0;
            // A missing volume key becomes 1, even for the fourth slot, whose field initializer is
            // 0.
            _volumes[i] = ht.ContainsKey("BV" + i) ? Convert.ToSingle(ht["BV" + i]) : 1;
        }
    }
	
	/// <summary>
	/// 고급클래스들에서 공통으로 관계형DB의 로우에 해당하는 타입으로 세이브할 때 필요함. enum은 int로 변환처리함.
	/// </summary>
	/// <param name='ht'>
	/// Ht.
	/// </param>
	public override void EncodeTo(Hashtable ht)
    {
        base.EncodeTo(ht);

        // Hashtable.Add throws on a duplicate key, so the base EncodeTo must not write these
        // names. The BO/BC/BV prefixes must match DecodeFrom.
        ht.Add("AudioName", _audioName);
        ht.Add("Kind", (int)_kind);
        ht.Add("BeatScale", _beatScale);
        ht.Add("Elasticity", _elasticity);

        for (int i = 0; i < _offsets.Length; i++)
        {
            ht.Add("BO" + i, _offsets[i]);
            ht.Add("BC" + i, _cycles[i]);
            ht.Add("BV" + i, _volumes[i]);
        }
    }

    /// <summary>
    /// 박자에 맞게 효과음을 내고 크기를 변화시키거나 움직이는 등의 리액션을 구현하는 메서드
    /// </summary>
    /// <param name="volume">소리의 볼륨</param>
    public void PlayBeat(float volume = 1)
    {
        // This needs an AudioSource. Only the Rotation setter checks for one, so direct callers
        // must make sure it exists.
        audio.clip = clip;
        audio.loop = false;
        audio.volume = volume;
        audio.Play();

        switch (Kind)
        {
            case BeatKind.VerticalScale:
                Vector3 scales = LocalScale3D;
                // The axis is set to BeatScale outright rather than multiplied. Update then eases
                // it back to 1.
                scales.y = BeatScale;
                LocalScale3D = scales;
                break;

            case BeatKind.HorizontalScale:
                scales = LocalScale3D;
                scales.x = BeatScale;
                scales.z = BeatScale;
                LocalScale3D = scales;
                break;

            case BeatKind.WholeScale:
                scales = LocalScale3D;
                scales.x = BeatScale;
                scales.y = BeatScale;
                scales.z = BeatScale;
                LocalScale3D = scales;
                break;

            case BeatKind.Bounce:
                // Bounce only records the height here. Update moves it into OffsetZ while it
                // decays.
                _vertical.y = BeatScale;
                break;
        }
    }

    /// <summary>
    /// 레퍼리에서 게임 클리어를 판단할 때 참조할 값들을 계산하는 루틴
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // Reactions decay only while this object is in the model's object list. Otherwise the
        // scale or height stays where PlayBeat left it.
        if (PuzzleModel.Singleton.ContainsToObjects(gameObject))
        {
            // The blend factor is deltaTime × Elasticity, e.g. 1/60 × 12 = 0.2, so a fifth of the
            // remaining gap closes each frame at 60 fps. Factors at or above 1 snap straight to
            // the target.
            LocalScale3D = Vector3.Lerp(LocalScale3D, Vector3.one, Time.deltaTime * Elasticity);

            // Below 0.001 the offset is no longer written, so OffsetZ keeps the last small value
            // it got.
            if (0.001f < Mathf.Abs(_vertical.y))
            {
                _vertical = Vector3.Lerp(_vertical, Vector3.zero, Time.deltaTime * Elasticity);
                OffsetZ = _vertical.y;
            }
        }
    }

    /// <summary>
    /// 초기 상태로 복구시키는 메서드
    /// </summary>
    public void InitialBeat()
    {
        LocalScale3D = Vector3.one;
        _vertical = Vector3.zero;
    }

    /// <summary>
    /// 설정된 바운스 타입의 문자열
    /// </summary>
    /// <returns>설정된 바운스 타입의 문자열</returns>
    public string GetNameOfBeatKind()
    {
        // The strings mirror the enum member names. A new BeatKind member needs a case here or it
        // reports "Unknown".
        switch (_kind)
        {
            case BeatKind.VerticalScale:
                return "VerticalScale";

            case BeatKind.HorizontalScale:
                return "HorizontalScale";

            case BeatKind.WholeScale:
                return "WholeScale";

            case BeatKind.Bounce:
                return "Bounce";

            default:
                return "Unknown";
        }
    }
}
