using UnityEngine;

/// <summary>
/// 진행에 방해가 되는 펜스
/// </summary>
public class Fence : Base
{
    /// <summary>
    /// 오버라이드 가능한 스케일 조정 프로퍼티
    /// </summary>
    public override float Scale
    {
        get
        {
            return _scale;
        }
        set
        {
            // The transform is only rewritten when the value changes, and the scale is always
            // uniform on all three axes.
            if (_scale != value)
            {
                _scale = value;
                transform.localScale = new Vector3(value, value, value);
            }
        }
    }

    /// <summary>
    /// 문자열로 변환
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        return "Fence";
    }
}
