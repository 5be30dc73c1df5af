using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 피봇 중 기어들의 움직임을 ... '도착부'
/// </summary>
public class DestinationPivot : Pivot, IReferee, IAnimation
{
    private GearPart[] _gearParts;
    private float _completedAngle;
    private float _completedMaxAngle = 360;						// 기어를 360도 회전시킬 수 있는 기준량
    private static readonly float _lossAngle = 25;				// 실패했을 때 초당 차감량
    private bool _isPaused;

    /// <summary>
    /// 디스티네이션의 회전 각도 (기존 값: 360 도.)
    /// </summary>
    public float CompleteMaxAngle
    {
        get { return _completedMaxAngle; }
        set { _completedMaxAngle = value; }
    }
    
    /// <summary>
    /// 두뇌 트레이닝 진행 중에 '일시정지'할 때마다 호출되는 메서드의 구현
    /// </summary>
    public void PauseReferee()
    {
        _isPaused = true;
    }

    /// <summary>
    /// 두뇌 트레이닝 진행 중에 '일시정지'했던 것을 해제할 때마다 호출되는 메서드의 구현
    /// </summary>
    public void ResumeReferee()
    {
        _isPaused = false;
    }
    
    /// <summary>
    /// IReferee의 GetCompleteRatio()의 구현
    /// </summary>
    /// <returns></returns>
    public float GetCompleteRatio()
	{
        return Mathf.Min(1, _completedAngle / _completedMaxAngle);
    }
	
	/// <summary>
	/// IReferee의 IsCompleted()의 구현
	/// </summary>
	/// <returns></returns>
    public bool IsCompleted()
	{
        // Exact equality can hold because Update clamps progress with Mathf.Min to exactly
        // _completedMaxAngle.
        return _completedMaxAngle == _completedAngle;
    }
	
	/// <summary>
	/// 목적지 피봇과 겹쳐있는 여러 기어 조각들을 찾아서 저장
	/// </summary>
	/// <param name="objects"></param>
	public void AllocateGearPart(List<GameObject> objects)
	{
		// Clear old matches first: a target slot left null here counts as a failure in Update.
		for (int i = 0; i < _gearParts.Length; i++) {
			_gearParts[i] = null;
		}
		
		foreach (GameObject obj in objects)
		{
			Gear gear = obj.GetComponent<Gear>();
			
			if (gear)
			{
				// A gear counts only when its centre lies within 0.1 of this pivot's centre.
				if (Vector2.Distance(gear.Position2D, Position2D) < 0.1f)
				{
					foreach (GearPart gp in gear.GearParts)
					{
						for (int i = 0; i < Slots.Length; i++) {
							// Slot i takes the gear part at depth Depth + i; a later part at the
							// same depth overwrites an earlier one.
							if (Slots[i] && gp.Depth == Depth + i) {
								_gearParts[i] = gp;
							}
						}
					}
				}
			}
		}
	}
	
	// 아이템을 획득하는 등 제어가 필요할 때 애니메이션을 제어
	private void _TouchAnimation(GameObject obj, bool isResume)
	{
		if (obj.animation)
		{
			foreach (AnimationState state in obj.animation)
			{
				state.speed = isResume ? 1 : 0;
			}
		}
		
		for (int i = 0; i < obj.transform.childCount; i++) {
			_TouchAnimation(obj.transform.GetChild(i).gameObject, isResume);
		}
	}
	
	/// <summary>
	/// 아이템을 획득할 때 애니메이션 동작의 '일시정지'를 발동시키기 위한 메서드의 구현
	/// </summary>
	public void PauseAnimation()
	{
		_TouchAnimation(gameObject, false);
	}
	
	/// <summary>
	/// 아이템을 획득한 후 애니메이션 동작의 '일시정지'를 해제시키기 위한 메서드의 구현
	/// </summary>
	public void ResumeAnimation()
	{
		_TouchAnimation(gameObject, true);
	}
	
	/// <summary>
	/// 고급클래스들의 공통으로 로딩처리할 때 필요함
	/// </summary>
	/// <param name='ht'>
	/// Ht.
	/// </param>
	public override void DecodeFrom(Hashtable ht)
    {
        base.DecodeFrom(ht);

        // 디코딩만 한 것에 대해 다시 처리되기 곤란한 경우들 ...
        if (ht.ContainsKey("CompleteMaxAngle"))
            CompleteMaxAngle = Convert.ToSingle(ht["CompleteMaxAngle"]);
    }

    /// <summary>
    /// 고급클래스들에서 공통으로 관계형DB의 로우에 해당하는 타입으로 세이브할 때 필요함
    /// </summary>
    /// <param name="ht"></param>
    public override void EncodeTo(Hashtable ht)
    {
        // This key goes in before the base fields; DecodeFrom reads it only if present, so older
        // data keeps the 360 default.
        ht.Add("CompleteMaxAngle", _completedMaxAngle);

        base.EncodeTo(ht);
    }

    protected override void Awake()
	{
		base.Awake();

        _isDestination = true;
		// Sized here so AllocateGearPart and Update can index it with the same i as Slots.
		_gearParts = new GearPart[Size];
	}
	
	private void _PlayAnimation(GameObject obj, bool isRun)
	{
		Animation a = obj.GetComponent<Animation>();
		
		if (a) {
			
			if (isRun) {
				a.Play();
			} else {
				a.Stop();
			}
		}
		
		for (int i = 0; i < obj.transform.childCount; i++) {
			
			_PlayAnimation(obj.transform.GetChild(i).gameObject, isRun);
		}
	}
	
    private IEnumerator _PlayFlag(float delaySecond)
	{
        yield return new WaitForSeconds(delaySecond);
		
		_PlayAnimation(gameObject, true);
	}
	
	protected override void Start()
	{
		if (IsDestination) {
			// A random 0 to 0.8 second delay keeps several destination flags from animating in
			// step.
			StartCoroutine(_PlayFlag(UnityEngine.Random.Range(0, 0.8f)));
		}
		
		ResetCompletedCounter();
	}
	
	/// <summary>
	/// 매 프레임마다 체크해서 잇따라 움직이고 있는지를 체크할 때
	/// 완전히 정지하는 경우와 이 목적지와 유의미하게 접촉된 경우는
	/// 초당 25도씩 차감처리하고, 유의미하게 접촉되면서 잇따라 돌아가고 있다면
	/// 접촉하고 있을 때만 카운팅 처리
	/// </summary>
	protected override void Update()
	{
		// While paused, progress neither grows nor decays.
		if (_isPaused) {
			return;
		}
		
		int gearIndex = 0;
		float leastDegree = 0;
		
		for (int i = 0; i < _gearParts.Length; i++) {
			
			GearPart gp = _gearParts[i];
			
			// 목표로한 피봇이 존재하는가?
			if (Slots[i]) {
				
				// 전혀 움직이지 않는 경우
				if (gp == null || (gp.ParentGear.gameObject.active == false)) {
					// Any target slot that is empty or whose gear is inactive costs 25 degrees per
					// second, floored at 0, and blocks gains this frame. At 60 fps that is about
					// 0.42 per frame.
					_completedAngle = Mathf.Max(0, _completedAngle - _lossAngle * Time.deltaTime);
					return;
				}
			}
			
			// 타켓인 피봇만 연산대상
			if (Slots[i] == false) {
				continue;
			}
			
			Spring.TickCounter++;

            // 스프링 판정
			if (!gp.HasSpringRootConsideringHalfGear(null)) {
				
				// 누적된 히스토리를 지우고 진행 각도는 0으로 초기화
				gp.ParentGear.LastDeltaDegreeAngle = 0;
				_completedAngle = Mathf.Max(0, _completedAngle - _lossAngle * Time.deltaTime);
                return;
			}
			
			// 일단 움직이고 있는지 판단?!
			if (gp.ParentGear.LastDeltaDegreeAngle != 0) {
				// The first target seeds leastDegree; later targets can only lower it.
				if (0 < gearIndex) {
					leastDegree = Mathf.Min(leastDegree, Mathf.Abs(gp.ParentGear.LastDeltaDegreeAngle));
				} else {
					leastDegree = Mathf.Abs(gp.ParentGear.LastDeltaDegreeAngle);
				}
			} else {
				
				// 누적된 히스토리를 지우고 진행 각도는 0으로 초기화
				gp.ParentGear.LastDeltaDegreeAngle = 0;
				_completedAngle = Mathf.Max(0, _completedAngle - _lossAngle * Time.deltaTime);
                return;
			}
            gearIndex++;
		}
		// The gain is the slowest target's last-frame turn, so every target must turn. Deltas of 3
		// and -5 add 3. With no target slots, leastDegree stays 0 and progress is unchanged.
		_completedAngle = Mathf.Min(_completedMaxAngle, _completedAngle + leastDegree);
	}

    /// <summary>
    /// IReferee의 ResetCompletedCounter()의 구현
    /// </summary>
    public void ResetCompletedCounter()
    {
        _completedAngle = 0;
    }

    /// <summary>
    /// 문자열로 변환
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        return "DestinationPivot";
    }
}
