using UnityEngine;

/// <summary>
/// 시계부품 - 역방향 톱니바퀴
/// </summary>
public class ReverseGear : Gear
{
    /// <summary>
    /// accumulatedTeeth를 정의해주기 위해서 일반기어 배열과 평행한 배열이 필요하다.
    /// _gearParts배열과 동시에 채워져야 한다.
    /// </summary>
    GameObject[] _childrenGameObjects;

    /// <summary>
    /// 회전을 전달해 준 톱니. 같은 깊이의 톱니는 정방향, 나머지는 역방향으로 회전한다.
    /// </summary>
    GearPart _fromGearPart;
    public GearPart FromGearPart { get { return _fromGearPart; } set { _fromGearPart = value; } }

    public override float Rotation
    {
        get { return base.Rotation; }
        set
        {
            // Does not call the base setter. The remainder keeps its sign, so 370 becomes 10 and
            // -30 stays -30.
            _rotation = value;
            _rotation %= 360;
            for (int i = 0; i < _gearParts.Length; ++i)
            {
                // This array is parallel to _gearParts, and Initialize only creates two entries.
                GameObject go = _childrenGameObjects[i];
                GearPart gearPart = _gearParts[i];
                // Parts at the same depth as the source part turn forward and the rest turn
                // backward. With no source part, every part turns backward.
                float d = (_fromGearPart != null && _fromGearPart.Depth == gearPart.Depth) ? 1 : -1;
                gearPart.AccumulatedTeeth = gearPart.DegreeToTeeth(_rotation) * d;

                Vector3 v = go.transform.localRotation.eulerAngles;
                // Only the Y angle is replaced; X and Z are kept.
                v.y = _rotation * d;
                go.transform.localEulerAngles = v;
            }
        }
    }

    public override void Initialize()
    {
        // The Rotation setter reads this array, so it must be filled before any rotation is set. A
        // missing child makes Find return null and this line throw.
        _childrenGameObjects = new GameObject[2];
        _childrenGameObjects[0] = transform.Find("gear0").gameObject;
        _childrenGameObjects[1] = transform.Find("gear1").gameObject;
        base.Initialize();
    }
}
