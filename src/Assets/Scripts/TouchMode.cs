/// <summary>
/// 퍼즐 플레이어의 터치 상태
/// </summary>
public enum TouchMode
{
    Idle,
    Scroll,
    DoubleTouchScroll,
    Move,
    Grip,
    LerpLock,
    LerpLockNoTouch,
    ZoomTiltAndRotate,
    ClosingAtPause,
    OpeningAtPause,
    ClosingAtTimeout,
    Exiting,
}
