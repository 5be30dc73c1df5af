/// <summary>
/// 일시정지 중에 멈췄다가 다시 재생되는 애니메이션을 가진 부품
/// </summary>
public interface IAnimation
{
    /// <summary>
    /// Called when the game pauses; ResumeAnimation is the matching call when play continues.
    /// </summary>
    void PauseAnimation();
    void ResumeAnimation();
}
