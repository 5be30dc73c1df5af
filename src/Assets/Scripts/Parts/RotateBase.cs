using UnityEngine;

/// <summary>
/// 시계부품 - 무조건 돌아가는 베이스
/// </summary>
public class RotateBase : Base
{
    /// <summary>
    /// 도 단위의 속도
    /// </summary>
    public float Speed = 0.5f;

    protected override void Update()
    {
        // Not scaled by frame time, so the speed depends on the frame rate. At 60 frames, 0.5
        // gives 30 degrees per second.
        Rotation += Speed;
    }

    /// <summary>
    /// override String
    /// </summary>
    public override string ToString()
    {
        return "RotateBase";
    }
}
