using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 회전되면 재미있는 상황을 연출하는 기어
/// </summary>
public class FigureGear : Gear, IReferee, IAnimation
{
	private float _completedAngle;
	/// <summary>
	/// 180 degrees of accumulated turning completes this gear.
	/// </summary>
	private float _completedMaxAngle = 180;						// 회전될 때 재미있는 파격이 시작되기 위한 최대 각도
    private static readonly float _lossAngle = 25;				// 실패했을 때 초당 차감량
    private bool _isPausedAnimation;
    private bool _isAudioPlaying;
	private GameObject _figure;
	private float _rotationOld;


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
        // Equality can hold because Update clamps progress with Mathf.Min to exactly
        // _completedMaxAngle.
        return _completedMaxAngle == _completedAngle;
    }

	/// <summary>
	/// 재미있는 연출 기어도 일단 이 메서드는 호출되야 한다. 부질없는 루틴
	/// </summary>
	/// <param name="objects"></param>
	public void AllocateGearPart(List<GameObject> objects)
	{
	}
	
    /// <summary>
    /// 두뇌 트레이닝 진행 중에 '일시정지'할 때마다 호출되는 메서드의 구현
    /// </summary>
    public void PauseReferee()
	{
	}
	
    /// <summary>
    /// 두뇌 트레이닝 진행 중에 '일시정지'했던 것을 해제할 때마다 호출되는 메서드의 구현
    /// </summary>
    public void ResumeReferee()
	{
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
        // Audio state is recorded only when the dance is playing, so ResumeAnimation restarts
        // audio only in that case.
        if (_figure.animation.IsPlaying("dance"))
        {
			_isPausedAnimation = true;
            _TouchAnimation(gameObject, false);
            _figure.audio.Pause();
            _isAudioPlaying = true;
        } else {
            _isAudioPlaying = false;
        }
	}
	
    /// <summary>
	/// 아이템을 획득한 후 애니메이션 동작의 '일시정지'를 해제시키기 위한 메서드의 구현
    /// </summary>
	public void ResumeAnimation()
	{
    	_isPausedAnimation = false;
        _TouchAnimation(gameObject, true);
        
        if (_isAudioPlaying) {
	        _figure.audio.Play();
        }
	}
	
    /// <summary>
	/// 블럭을 생성했을 때 MonoBehaviour가 갖는 Start()에 해당하는 초기자
    /// </summary>
    public override void Initialize()
	{
		base.Initialize();
		
        _figure = transform.Find("figure").gameObject;
        // _rotationOld is copied after Rotation is set, so the first Update sees no turn.
        Rotation = 180;
		_rotationOld = Rotation;
    }
	
    private float _GetAnimationSpeed()
	{
        foreach (AnimationState state in _figure.animation)
        {
            // Only the first state's speed is read; with no states this returns 1.
            return state.speed;
        }
        return 1;
    }

    /// <summary>
    /// 레퍼리에서 게임 클리어를 판단할 때 참조할 값들을 계산하는 루틴
    /// </summary>
    protected override void Update()
	{
		base.Update();

		// 기어가 회전(시계 방향 또는 시계 방향 반대)하고, 기어조각에 의해 영향을 받는 상태면
		if (_isPausedAnimation == false) {
			
			bool isTurning = false;

			if (_rotationOld != Rotation) {
				if (0 < ++Spring.TickCounter && GearParts[0].HasSpringRoot(null))	// 아직 살아있는 기어라면
				{
		            // 재미있는 연출 시작 및 완성도 Up; 아, 노가다 -,-...
					if (_figure.animation.IsPlaying("dance") == false)
					{
		                // The dance plays once per start and the audio does not loop.
		                _figure.animation["dance"].wrapMode = WrapMode.Once;
						_figure.animation.Play("dance");
						_figure.audio.loop = false;
						_figure.audio.Play();
					}
					
					// 애니메이션이 정지되어 있다면?!
					else if (_GetAnimationSpeed() == 0) {
						
						_TouchAnimation(gameObject, true);
						
						if (!_figure.audio.isPlaying) {
							_figure.audio.Play();
						}
					}
					// Progress grows by the absolute rotation change this frame: 170 to 173 adds
					// 3, capped at _completedMaxAngle.
					_completedAngle = Mathf.Min(_completedMaxAngle, _completedAngle + Mathf.Abs(Rotation - _rotationOld));
					isTurning = true;
				}
			}
			
			// With no turn this frame, the dance and audio are paused rather than stopped, and
			// progress decays by 25 per second, floored at 0.
			if (!isTurning) {
	            if (_figure.animation.IsPlaying("dance"))
	            {
					_TouchAnimation(gameObject, false);
					_figure.audio.Pause();
	            }
				
				// 실패로 땅김 ...
				_completedAngle = Mathf.Max(0, _completedAngle - _lossAngle * Time.deltaTime);
			}
			_rotationOld = Rotation;
		}
	}
}
