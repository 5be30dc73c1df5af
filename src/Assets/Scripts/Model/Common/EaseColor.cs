using UnityEngine;

/// <summary>
/// Ease 함수에 Color 보간을 이용할 수 있도록 확장
/// </summary>
public class EaseColor : EaseBase
{
	/// <summary>
	/// 시간이 갈 수록 변화량이 점점 커지는 색상
	/// </summary>
	/// <param name="start"></param> 시작 색상
	/// <param name="end"></param> 끝 색상
	/// <param name="duration"></param> 전체 진행 시간
	/// <param name="elapsedTime"></param> 진행된 시간
	/// <returns></returns>
	public static Color In(Color start, Color end, float duration, float elapsedTime)
	{
		// The factor runs from 0 to 1, so every channel, alpha included, moves from start to end;
		// past duration the result stays at end.
		return start + (end - start) * _In(0f, 1f, duration, elapsedTime);
	}

	/// <summary>
	/// 시간이 갈 수록 변화량이 점점 작아지는 색상
	/// </summary>
	/// <param name="start"></param> 시작 색상
	/// <param name="end"></param> 끝 색상
	/// <param name="duration"></param> 전체 진행 시간
	/// <param name="elapsedTime"></param> 진행된 시간
	/// <returns></returns>
	public static Color Out(Color start, Color end, float duration, float elapsedTime)
	{
		// Same channels, with a factor that rises fast and then slows.
		return start + (end - start) * _Out(0f, 1f, duration, elapsedTime);
	}

	/// <summary>
	/// 시간이 갈 수록 변화량이 커졌다 작아지는 색상
	/// </summary>
	/// <param name="start"></param> 시작 색상
	/// <param name="end"></param> 끝 색상
	/// <param name="duration"></param> 전체 진행 시간
	/// <param name="elapsedTime"></param> 진행된 시간
	/// <returns></returns>
	public static Color InOut(Color start, Color end, float duration, float elapsedTime)
	{
		// The factor is 0.5 at half of duration.
		return start + (end - start) * _InOut(0f, 1f, duration, elapsedTime);
	}
}
