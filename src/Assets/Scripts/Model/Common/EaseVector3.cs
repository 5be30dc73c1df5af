using UnityEngine;

/// <summary>
/// Ease 함수에 vector3 보간을 이용할 수 있도록 확장
/// </summary>
public class EaseVector3 : EaseBase
{
	/// <summary>
	/// 시간이 갈 수록 변화량이 점점 커지는 벡터
	/// </summary>
	/// <param name="start"></param> 시작 벡터
	/// <param name="end"></param> 끝 벡터
	/// <param name="duration"></param> 전체 진행 시간
	/// <param name="elapsedTime"></param> 진행된 시간
	/// <returns></returns>
	public static Vector3 In(Vector3 start, Vector3 end, float duration, float elapsedTime)
	{
		// Each component uses the same factor, so the point stays on the straight segment from
		// start to end; only its speed along it changes.
		return start + (end - start) * _In(0f, 1f, duration, elapsedTime);
	}

	/// <summary>
	/// 시간이 갈 수록 변화량이 점점 작아지는 벡터
	/// </summary>
	/// <param name="start"></param> 시작 벡터
	/// <param name="end"></param> 끝 벡터
	/// <param name="duration"></param> 전체 진행 시간
	/// <param name="elapsedTime"></param> 진행된 시간
	/// <returns></returns>
	public static Vector3 Out(Vector3 start, Vector3 end, float duration, float elapsedTime)
	{
		// Elapsed is capped at duration, so later calls stay at end.
		return start + (end - start) * _Out(0f, 1f, duration, elapsedTime);
	}

	/// <summary>
	/// 시간이 갈 수록 처음과 끝이 변화량이 작아지는 벡터
	/// </summary>
	/// <param name="start"></param> 시작 벡터
	/// <param name="end"></param> 끝 벡터
	/// <param name="duration"></param> 전체 진행 시간
	/// <param name="elapsedTime"></param> 진행된 시간
	/// <returns></returns>
	public static Vector3 InOut(Vector3 start, Vector3 end, float duration, float elapsedTime)
	{
		return start + (end - start) * _InOut(0f, 1f, duration, elapsedTime);
	}
}
