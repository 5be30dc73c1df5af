using UnityEngine;

/// <summary>
/// Ease 함수에 Rect 보간을 이용할 수 있도록 확장
/// </summary>
public class EaseRect : EaseBase
{
	/// <summary>
	/// 시간이 갈 수록 변화량이 점점 커지는 Rect
	/// </summary>
	/// <param name="start"></param> 시작 Rect
	/// <param name="end"></param> 끝 Rect
	/// <param name="duration"></param> 전체 진행 시간
	/// <param name="elapsedTime"></param> 진행된 시간
	/// <returns></returns>
	public static Rect In(Rect start, Rect end, float duration, float elapsedTime)
	{
		// xMin, yMin, width and height are eased separately with the same factor, so the right and
		// bottom edges follow from position plus size. The factor is recomputed for each field
		// with equal arguments.
		return new Rect(start.xMin + (end.xMin - start.xMin) * _In(0f, 1f, duration, elapsedTime),
			start.yMin + (end.yMin - start.yMin) * _In(0f, 1f, duration, elapsedTime),
			start.width + (end.width - start.width) * _In(0f, 1f, duration, elapsedTime),
			start.height + (end.height - start.height) * _In(0f, 1f, duration, elapsedTime));
	}

	/// <summary>
	/// 시간이 갈 수록 변화량이 점점 작아지는 Rect
	/// </summary>
	/// <param name="start"></param> 시작 Rect
	/// <param name="end"></param> 끝 Rect
	/// <param name="duration"></param> 전체 진행 시간
	/// <param name="elapsedTime"></param> 진행된 시간
	/// <returns></returns>
	public static Rect Out(Rect start, Rect end, float duration, float elapsedTime)
	{
		// From (0,0,100,100) to (100,0,200,100) at half duration the factor is 0.875, giving
		// (87.5, 0, 187.5, 100).
		return new Rect(start.xMin + (end.xMin - start.xMin) * _Out(0f, 1f, duration, elapsedTime),
			start.yMin + (end.yMin - start.yMin) * _Out(0f, 1f, duration, elapsedTime),
			start.width + (end.width - start.width) * _Out(0f, 1f, duration, elapsedTime),
			start.height + (end.height - start.height) * _Out(0f, 1f, duration, elapsedTime));
	}

	/// <summary>
	/// 시간이 갈 수록 처음과 나중의 변화량이 점점 작아지는 Rect
	/// </summary>
	/// <param name="start"></param> 시작 Rect
	/// <param name="end"></param> 끝 Rect
	/// <param name="duration"></param> 전체 진행 시간
	/// <param name="elapsedTime"></param> 진행된 시간
	/// <returns></returns>
	public static Rect InOut(Rect start, Rect end, float duration, float elapsedTime)
	{
		// At half duration every field is at its midpoint.
		return new Rect(start.xMin + (end.xMin - start.xMin) * _InOut(0f, 1f, duration, elapsedTime),
			start.yMin + (end.yMin - start.yMin) * _InOut(0f, 1f, duration, elapsedTime),
			start.width + (end.width - start.width) * _InOut(0f, 1f, duration, elapsedTime),
			start.height + (end.height - start.height) * _InOut(0f, 1f, duration, elapsedTime));
	}
}
