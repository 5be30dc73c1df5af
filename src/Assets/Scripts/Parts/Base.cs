using UnityEngine;

/// <summary>
/// 게임 진행과 무관하게 놓이는 베이스 부품(펜스, 장식물, 회전 베이스)의 상위 클래스
/// </summary>
public abstract class Base : Part
{
    /// <summary>
    /// Defaults to 1 so an undecoded part keeps its authored size. Set it through Scale so that
    /// transform.localScale follows.
    /// </summary>
    protected float _scale = 1.0f;

    /// <summary>
    /// 오버라이드 가능한 스케일 조정 프로퍼티
    /// </summary>
    public virtual float Scale
    {
        get { return _scale; }
        set
        {
            _scale = value;
            transform.localScale = new Vector3(value, value, value);
        }
    }

    public override void DecodeFrom(System.Collections.Hashtable ht)
    {
        base.DecodeFrom(ht);
        // A missing "Scale" key means 1. Assigning through the property also rescales the
        // transform during decode.
        Scale = ht.ContainsKey("Scale") ? System.Convert.ToSingle(ht["Scale"]) : 1.0f;
    }

    public override void EncodeTo(System.Collections.Hashtable ht)
    {
        base.EncodeTo(ht);
        ht.Add("Scale", Scale);
    }

    /// <summary>
    /// 해당 위치(2D좌표)가 같은 깊이에서 충돌 영역 안에 있는지의 여부
    /// </summary>
    public override bool IsIncluded(Vector2 v, int depth)
    {
        Collider col = gameObject.collider;
        if (Depth != depth || !col)
            return false;
        Bounds b = col.bounds;
        // The 2D point's y is tested against the bounds' z, so the check runs on the x–z plane and
        // ignores height.
        return b.min.x <= v.x && v.x <= b.max.x && b.min.z <= v.y && v.y <= b.max.z;
    }
}
