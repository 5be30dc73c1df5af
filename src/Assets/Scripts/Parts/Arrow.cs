using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 화살표
/// </summary>
public class Arrow : Part, IReferee, IAnimation
{
	private Pivot _pivot; // for refering to gear-parts, 이것은 모든 물건들이 Depth순서대로 소팅해서 인덱스를 계산해도 된다는 가정에서만 쓸 수 있다!!
	private float _completedAngle;
	/// <summary>
	/// This value also sets the head's spin speed in degrees per second: 180 gives half a turn per
	/// second.
	/// </summary>
	private float _completedMaxAngle = 180;						// 화살표를 회전시킬 수 있는 기준량
    private static readonly float _lossAngle = 25;				// 실패했을 때 초당 차감량
    private GameObject _head;
	private GearPart[] _gearParts;
	private int[] _CWofGearParts;
    private bool _isPaused;
    private bool _isPausedAnimation;
    public int CW = 1;			// 시계방향(1), 시계반대방향(-1)
	
    /// <summary>
    /// 화살표를 회전시켜야 하는 각도
    /// </summary>
    public float CompleteMaxAngle
    {
        get { return _completedMaxAngle; }
        set { _completedMaxAngle = value; }
    }

    /// <summary>
    /// IReferee의 GetCompleteRatio()의 구현
    /// </summary>
    /// <returns></returns>
    public float GetCompleteRatio()
    {
        // The ratio is capped at 1. For example, 90 of 180 gives 0.5.
        return Mathf.Min(1, _completedAngle / _completedMaxAngle);
    }

    /// <summary>
    /// IReferee의 IsCompleted()의 구현
    /// </summary>
    /// <returns></returns>
    public bool IsCompleted()
    {
        // Exact float equality works because Update clamps progress to exactly _completedMaxAngle
        // once it reaches it.
        return _completedMaxAngle == _completedAngle;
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
    /// 아이템을 획득할 때 애니메이션 동작의 '일시정지'를 발동시키기 위한 메서드의 구현
    /// </summary>
    public void PauseAnimation()
    {
        _isPausedAnimation = true;
    }

    /// <summary>
    /// 아이템을 획득한 후 애니메이션 동작의 '일시정지'를 해제시키기 위한 메서드의 구현
    /// </summary>
    public void ResumeAnimation()
    {
        _isPausedAnimation = false;
    }

    /// <summary>
    /// 디링크 오브젝트 만드는 루틴을 거치고 부가적으로 특화된 프로퍼티 처리
    /// </summary>
    /// <param name="ht"></param>
    public override void DecodeFrom(Hashtable ht)
	{
		base.DecodeFrom(ht);

        // 디코딩만 한 것에 대해 다시 처리되기 곤란한 경우들 ...
        if (ht.ContainsKey("CompleteMaxAngle"))
            CompleteMaxAngle = Convert.ToSingle(ht["CompleteMaxAngle"]);
    }

    /// <summary>
    /// 디링크 오브젝트를 Hashtable로 변환하는 루틴을 거치고 부가적으로 특화된 프로퍼티 처리
    /// </summary>
    /// <param name="ht"></param>
    public override void EncodeTo(Hashtable ht)
	{
		ht.Add("CompleteMaxAngle", _completedMaxAngle);
		
		base.EncodeTo(ht);
	}
	
	/// <summary>
	/// True only when every entry has a live part turning in CW. Null or disconnected entries hold
	/// 0, which matches neither 1 nor -1, so one unfilled entry blocks progress.
	/// </summary>
	private bool _IsRightDirection()
	{
		if (_gearParts != null && 0 < _gearParts.Length)
		{
	        int sum = 0;
                
	        foreach (int cw in _CWofGearParts)
	            if (cw == CW)
	                sum++;
                
			return (sum == _gearParts.Length);
		}
        else
            return false;
	}
	
    /// <summary>
    /// 화살표와 겹쳐있는 여러 기어 조각들을 찾아서 저장
    /// </summary>
    /// <param name="objects"></param>
    public void AllocateGearPart(List<GameObject> objects)
	{
		// These are reset first, so a failed search leaves _gearParts null and Update skips all
		// progress.
		_pivot = null;
		_gearParts = null;
		_CWofGearParts = null;

        foreach (GameObject obj in objects)
		{
			Pivot pivot = obj.GetComponent<Pivot>();
			
			if (pivot)
			{
				if (Vector2.Distance(pivot.Position2D, Position2D) < 0.1f)
				{
					// The pivot must sit within 0.1 units of the arrow and its top level must be
					// the arrow's depth. Depth 2 with Size 3 spans depths 2 to 4, which fits an
					// arrow at 4. The first match wins.
					if (pivot.Depth + pivot.Size - 1 == Depth)	// 화살표 아래에 피봇이 있고 ...
					{
						_pivot = pivot;
						break;
					}
				}
			}
		}
		
		// 여러 기어 조각들을 찾는데 실패했다면 이놈은 가질 수 없는 운명이라네 ...
		if (!_pivot)
			return;
			
        List<GearPart> gearParts = new List<GearPart>();

        // 화살표와 겹쳐진 기어 조각들을 찾아서 보관하라!
        for (int i = 0; i < _pivot.Size - 1; i++)
        {
            if (!_pivot.Slots[i])
                continue;

            Vector2 basePos = _pivot.Position2D;
            int depth = i + _pivot.Depth;
            bool found = false;

            foreach (GameObject obj in objects)
            {
                Gear gear = obj.GetComponent<Gear>();

                if (gear)
                {
                    if (Vector2.Distance(gear.Position2D, basePos) < 0.1f)
                    {
                        foreach (GearPart gp in gear.GearParts)
                        {
                            if (depth == gp.Depth)
                            {
                                gearParts.Add(gp);
                                found = true;
                                break;
                            }
                        }
                    }
                }

                if (found)
                    break;
            }

            // A null entry keeps an occupied slot that has no gear part counted as unsatisfied.
            if (!found)
                gearParts.Add(null);
        }

        _gearParts = gearParts.ToArray();

        // 찾은 기어 조각들이 움직인 적이 있는지 관리하기 위해 메모리 할당 및 초기화
        _CWofGearParts = new int[_gearParts.Length];

        for (int i = 0; i < _CWofGearParts.Length; i++)
            _CWofGearParts[i] = 0;
    }

    /// <summary>
    /// 블럭을 생성했을 때 MonoBehaviour가 갖는 Start()에 해당하는 초기자
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        _head = transform.Find("head").gameObject;

        // 화살표의 방향을 랜덤하게 설정하고 싶다면 다음 루틴 배치
        RandomRotate();
    }

    /// <summary>
    /// 특정 좌표가 블럭 내부에 포함되어 있는지 알려주는 메서드
    /// </summary>
    /// <param name="v"></param>
    /// <param name="depth"></param>
    /// <returns></returns>
    public override bool IsIncluded(Vector2 v, int depth)
    {
        return false;
    }

    private void _RotateHead(float deltaAngle)
    {
        Vector3 euler = _head.transform.localRotation.eulerAngles;
        euler.y += deltaAngle;
        _head.transform.localRotation = Quaternion.Euler(euler);
    }

	/// <summary>
	/// 레퍼리에서 게임 클리어를 판단할 때 참조할 값들을 계산하는 루틴
	/// </summary>
	protected override void Update()
	{
		base.Update();
		
        if (!_isPausedAnimation)
        {
            // The head keeps spinning while the referee is paused and stops only on
            // PauseAnimation.
            _RotateHead(CW == 1 ? _completedMaxAngle * Time.deltaTime : -_completedMaxAngle * Time.deltaTime);
        }
		
		if (_isPaused) {
			return;
		}
		if (_gearParts == null) {
			return;
		}
		
		// 기어들에 대해 오케이 정보 갱신
		for (int i = 0; i < _gearParts.Length; i++)
		{
			GearPart gp = _gearParts[i];

			if (gp != null)
			{
				Spring.TickCounter++;

				// A part counts only while it stays connected to a spring root. Otherwise it
				// records 0, even if it still has a direction.
				if (gp.HasSpringRootConsideringHalfGear(null))			// 아직 살아있는 기어라면, 반쪽 기어도 처리
				{
                    _CWofGearParts[i] = gp.CW;
				}
                else													// 죽었다면?!
                {
                    _CWofGearParts[i] = 0;
                }
			}
            else														// 아직 활성화되지 않았다면?!
            {
                _CWofGearParts[i] = 0;
            }
        }
		
		// 기어들이 모두 시계방향 또는 시계반대방향으로 돌아간 경우
		if (_IsRightDirection()) {
			// Progress gains a fixed 180 degrees per second whatever CompleteMaxAngle is: a target
			// of 360 takes 2 seconds.
			_completedAngle = Mathf.Min(_completedMaxAngle, _completedAngle + Time.deltaTime * 180);
		}
		
		// 실패로 땅김 ...
		else {
			// Progress drains at 25 degrees per second and never goes below 0: 100 degrees drains
			// away in 4 seconds.
			_completedAngle = Mathf.Max(0, _completedAngle - Time.deltaTime * _lossAngle);
		}
	}

    /// <summary>
    /// 화살표 머리를 무작위 각도로 회전합니다.
    /// </summary>
    public override void RandomRotate()
    {
        // This sets only the head's starting angle. It has no effect on progress or completion.
        _RotateHead(UnityEngine.Random.Range(0f, 360f));
    }

    /// <summary>
    /// 문자열로 변환
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        return "Arrow";
    }
}
