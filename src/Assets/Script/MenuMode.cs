/// <summary>
/// 메뉴 화면의 전환 상태
/// </summary>
public enum MenuMode
{
    None,
    FadeIn,
    Idle,
    FadeOut,
}
