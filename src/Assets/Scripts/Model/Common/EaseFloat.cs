using UnityEngine;

/// <summary>
/// Ease 함수에 float 보간을 이용할 수 있도록 확장
/// </summary>
public class EaseFloat : EaseBase
{
	/// <summary>
	/// 시간이 갈 수록 변화량이 점점 커지는 실수
	/// </summary>
	/// <param name="start"></param> 시작 실수
	/// <param name="end"></param> 끝 실수
	/// <param name="duration"></param> 전체 진행 시간
	/// <param name="elapsedTime"></param> 진행된 시간
	/// <returns></returns>
	public static float In(float start, float end, float duration, float elapsedTime)
	{
		// From 10 to 20 over 2 with 1 elapsed gives 11.25; elapsed beyond 2 returns 20.
		return start + (end - start) * _In(0f, 1f, duration, elapsedTime);
	}

	/// <summary>
	/// 시간이 갈 수록 변화량이 점점 작아지는 실수
	/// </summary>
	/// <param name="start"></param> 시작 실수
	/// <param name="end"></param> 끝 실수
	/// <param name="duration"></param> 전체 진행 시간
	/// <param name="elapsedTime"></param> 진행된 시간
	/// <returns></returns>
	public static float Out(float start, float end, float duration, float elapsedTime)
	{
		// The same inputs give 18.75.
		return start + (end - start) * _Out(0f, 1f, duration, elapsedTime);
	}

	/// <summary>
	/// 시간이 갈 수록 변화량이 커졌다 작아지는 실수
	/// </summary>
	/// <param name="start"></param> 시작 실수
	/// <param name="end"></param> 끝 실수
	/// <param name="duration"></param> 전체 진행 시간
	/// <param name="elapsedTime"></param> 진행된 시간
	/// <returns></returns>
	public static float InOut(float start, float end, float duration, float elapsedTime)
	{
		// The same inputs give 15, the midpoint. An end below start also works, since the span
		// goes negative.
		return start + (end - start) * _InOut(0f, 1f, duration, elapsedTime);
	}
}
