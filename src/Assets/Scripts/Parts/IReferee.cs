using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 스테이지의 완료 조건을 판정하는 부품 (목적지 피벗, 화살표, 피규어 기어, 보석)
/// </summary>
public interface IReferee
{
    /// <summary>
    /// 완료 조건을 만족했는지의 여부
    /// </summary>
    bool IsCompleted();

    /// <summary>
    /// 완료 비율 (0 ~ 1)
    /// </summary>
    float GetCompleteRatio();

    /// <summary>
    /// Judging stops while the game is paused; ResumeReferee is the matching call when it
    /// continues.
    /// </summary>
    void PauseReferee();
    void ResumeReferee();

    /// <summary>
    /// 판정에 쓰일 기어 파트를 스테이지의 객체들 중에서 할당
    /// </summary>
    void AllocateGearPart(List<GameObject> objects);
}
