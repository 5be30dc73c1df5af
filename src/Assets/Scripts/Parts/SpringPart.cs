using System.Collections;
using UnityEngine;

/// <summary>
/// 시계부품 - 스프링
/// </summary>
public class Spring : Gear
{
    /// <summary>
    /// 또각또각 둔탁한 소리가 나는 간격
    /// </summary>
    static readonly float _intervalOfStraighteningOfIrregularTeeth = 0.25f;

    /// <summary>
    /// 동작 후 경과 시간을 누적함. 또각또각 둔탁한 소리를 내기 위해 사용됨.
    /// </summary>
    float _elapsedTime = 0;

    /// <summary>
    /// 틱 카운터 - 스프링 기어의 동작 방식이 독특해서 사용됨.
    /// </summary>
    public static uint TickCounter = 0;

    /// <summary>
    /// 스프링의 힘. 클수록 힘이 강하다.
    /// 툴에서 저장용으로 사용된다.
    /// </summary>
    public float SpringStrength = 1.2f;

    /// <summary>
    /// 동적 상태
    /// </summary>
    bool _isActivated = true;
    public bool IsActivated 
    {
        get { return _isActivated; }
        set
        {
            _isActivated = value;
            // Sound is only toggled when an AudioSource is attached.
            if (gameObject.audio)
            {
                if (value == true)
                    gameObject.audio.Play();
                else
                    gameObject.audio.Stop();
            }
        }
    }

    public override float Rotation
    {
        get { return base.Rotation; }
        set
        {
            _rotation = value;
            _rotation %= 360;
            // Sets the world rotation about Y and overwrites any X and Z tilt.
            transform.rotation = Quaternion.Euler(0, _rotation, 0);

            foreach (GearPart gp in _gearParts)
            {
                gp.AccumulatedTeeth = gp.DegreeToTeeth(_rotation);
            }
        }
    }

    /// <summary>
    /// 해쉬테이블에서 객체로
    /// </summary>
    public override void DecodeFrom(Hashtable ht)
    {
        base.DecodeFrom(ht);
        // Goes through the property, so decoding also starts or stops the sound. When "Strength"
        // is absent, the current strength is kept.
        IsActivated = System.Convert.ToBoolean(ht["IsActivated"]);
        if (ht.ContainsKey("Strength"))
            SpringStrength = System.Convert.ToSingle(ht["Strength"]);
    }

    /// <summary>
    /// 객체를 해쉬테이블로
    /// </summary>
    public override void EncodeTo(Hashtable ht)
    {
        base.EncodeTo(ht);
        ht.Add("IsActivated", IsActivated);
        // The key is "Strength", not the field name. DecodeFrom reads the same key.
        ht.Add("Strength", SpringStrength);
    }

    public override void Initialize()
    {
        base.Initialize();
        EasyLevel = 1;
        // TickCounter is static and shared by all springs, so initializing any spring resets it
        // for all of them.
        TickCounter = 0;
    }

    protected override void Update()
    {
        bool isStraightened;
        float deltaDegree;
        // The increment runs only while the spring is activated. It fails only when the uint wraps
        // to zero, and then the teeth check is skipped for that frame.
        if (_isActivated == true && 0 < ++TickCounter && _gearParts[0].CheckTeethRecursively(null, Time.deltaTime * SpringStrength))
        {
            // 스프링이 움직일 때 틱틱 거리는 소리가 나는 인터벌
            _elapsedTime += Time.deltaTime;
            // The click flag is raised at most once per 0.25 s of moving time. Time beyond the
            // interval is discarded.
            if (_intervalOfStraighteningOfIrregularTeeth < _elapsedTime)
            {
                _elapsedTime = 0;
                isStraightened = true;
            }
            else
                isStraightened = false;

            // At 0.02 s per frame and a strength of 1.2, this is 0.024 degrees, the same amount
            // that was checked above.
            deltaDegree = Time.deltaTime * SpringStrength;
        }
        else
        {
            isStraightened = false;
            deltaDegree = 0;
        }
        TickCounter++;
        // Runs every frame, with a delta of zero when the spring is stopped or blocked.
        _gearParts[0].UpdateRotationFrom(null, deltaDegree, isStraightened);
    }
}

/// <summary>
/// 시계부품 - 스프링 바
/// </summary>
public class SpringBar : Spring
{
    public override float Rotation
    {
        get { return base.Rotation; }
        set
        {
            _rotation = value;
            _rotation %= 360;
            // Rotates the child named "SpringBar" instead of this transform, so that child must
            // exist.
            transform.Find("SpringBar").rotation = Quaternion.Euler(0, _rotation, 0);

            foreach (GearPart gp in _gearParts)
            {
                gp.AccumulatedTeeth = gp.DegreeToTeeth(_rotation);
            }
        }
    }
}
