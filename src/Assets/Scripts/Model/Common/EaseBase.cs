using UnityEngine;

/// <summary>
/// Ease 함수에서 사용되는 기본 함수를 모아 놓은 클래스
/// </summary>
public class EaseBase
{
	public EaseBase()
	{

	}

	protected static float _In(float lower, float upper, float duration, float cp)
	{
		cp = Mathf.Min(duration, cp);
		return (upper) * Mathf.Pow(cp / (duration), 3) + lower;
	}

	protected static float _Out(float lower, float upper, float duration, float cp)
	{
		cp = Mathf.Min(duration, cp);
		return (upper) * (Mathf.Pow(cp / (duration) - 1, 3) + 1) + lower;
	}

	protected static float _InOut(float lower, float upper, float duration, float cp)
	{
		cp = Mathf.Min(duration, cp);
		cp /= (duration / 2);
		if (cp < 1)
			return upper / 2 * cp * cp * cp + lower;
		cp -= 2;
		return upper / 2 * (cp * cp * cp + 2) + lower;
	}
}
