/// <summary>
/// 비트 기어가 박자에 맞춰 움직이는 방식
/// </summary>
public enum BeatKind
{
    /// <summary>
    /// BeatGear saves these as int, so reordering or inserting members changes what stored data
    /// means.
    /// </summary>
    VerticalScale,
    HorizontalScale,
    WholeScale,
    Bounce,
}
