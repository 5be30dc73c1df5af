/*
 * Cubic easing curves that return upper times a curve value plus lower, with elapsed time capped
 * at duration. The Ease subclasses pass 0 and 1 and scale the start-to-end difference by the
 * result.
 */
using UnityEngine;

/// <summary>
/// Ease 함수에서 사용되는 기본 함수를 모아 놓은 클래스
/// </summary>
public class EaseBase
{
	public EaseBase()
	{

	}

	protected static float _In(float lower, float upper, float duration, float elapsedTime)
	{
		elapsedTime = Mathf.Min(duration, elapsedTime);
		return (upper) * Mathf.Pow(elapsedTime / (duration), 3) + lower;
	}

	protected static float _Out(float lower, float upper, float duration, float elapsedTime)
	{
		elapsedTime = Mathf.Min(duration, elapsedTime);
		return (upper) * (Mathf.Pow(elapsedTime / (duration) - 1, 3) + 1) + lower;
	}

	protected static float _InOut(float lower, float upper, float duration, float elapsedTime)
	{
		elapsedTime = Mathf.Min(duration, elapsedTime);
		// Maps time onto 0..2. For example, duration 4 and elapsed 1 give 0.5, so the result is
		// 0.0625.
		elapsedTime /= (duration / 2);
		if (elapsedTime < 1)
			return upper / 2 * elapsedTime * elapsedTime * elapsedTime + lower;
		elapsedTime -= 2;
		return upper / 2 * (elapsedTime * elapsedTime * elapsedTime + 2) + lower;
	}
}
