using UnityEngine;

/// <summary>
/// 스크롤/이동 관성을 계산하기 위해 기록하는 터치 한 점
/// </summary>
public class PuzzleTouch
{
    public PuzzleTouch(Vector3 point, float deltaTime)
    {
        TouchPoint3D = point;
        DeltaTime = deltaTime;
    }

    /// <summary>
    /// 터치된 위치 (3D)
    /// </summary>
    public Vector3 TouchPoint3D { get; private set; }

    /// <summary>
    /// 이전 터치로부터의 경과 시간
    /// </summary>
    public float DeltaTime { get; private set; }
}
