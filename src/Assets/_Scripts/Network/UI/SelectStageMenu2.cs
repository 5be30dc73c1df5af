/*
 * Runs a stage-selection screen in which floors sit side by side and are paged horizontally by
 * dragging, flicking or tapping the previous and next arrows. Start loads the textures, finds the
 * range of unlocked floors and restores the last floor. Update turns touches into a fractional
 * floor position and, on release, an eased move to a whole floor, which it saves. Each time the
 * position moves, CalcStagePositions lays out every stage's button and icons in a grid, and OnGUI
 * draws them and handles stage taps, unlock purchases and the shop prompt. PriceTexture lays out a
 * row of character textures around a centre point.
 */
using System;
using UnityEngine;

public class SelectStageMenu2 : BaseMenu
{
	private const float _returnDuration = 0.25f;

	//각종 GUISkin
	public GUISkin SkinCustom;

	//타이틀
	private Texture _texTitleBar;
	private Rect _rectTitleBar;

	//바닥 배경
	private Texture _texBottomBackground;
	private Rect _rectBottomBackground;

	//각 층의 타이틀
	private Texture[] _texStageTitle = new Texture[10];
	private Rect[] _rectStageTitle = new Rect[10];

	//각 층의 스테이지 아이콘
	private Texture[] _texStageIcon = new Texture[10];

	private Texture _texStagePressed;
	private Rect _rectStagePressed;

	//잠금 상태
	Texture _texLock;

	//비트박스, 타임어택 아이콘
	Texture _texBeatIcon;
	Texture _texTimeIcon;

	//이전, 다음 버튼
	private Texture _texPrev;
	private Rect _rectPrev;
	private Rect _rectPrevTouch;
	private Texture _texNext;
	private Rect _rectNext;
	private Rect _rectNextTouch;

	//메달
	private Texture[] _texMedal = new Texture[3];

	//이동
	private int _minFloor;
	private int _maxFloor = 9;
	private bool _isPushed;
	/// <summary>
	/// Floor index, not floor number: 0 is B1, 1 is the lobby, 2 is the 1st floor and so on. It
	/// matches the texture arrays and is the stored CurrentFloorNumber plus one.
	/// </summary>
	private float _currentPos = 1;	//1층 -1층 = -1, 1층 B1 = 1, 8층 B1 = 8
	private Vector2 _touchFirstPoint = Vector2.zero;
	private Vector2 _touchMovePoint = Vector2.zero;
	private float _touchPosition;
	private bool _isDragged;
	private float _touchTime;
	private float _returnElapsedTime;
	/// <summary>
	/// Start and target of the eased move that Update plays after a release. Element 1 is the whole
	/// floor that gets saved.
	/// </summary>
	private float[] _returnPos = new float[2];

	private float _playTime;

	private bool _isPushedIconOnGUI;

	private StageInfo _openStageInfo;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		InitBottomIcon(true);

		//타이틀
		_texTitleBar = LoadTexture("SelectStageMenu_MenuTitle");
		_rectTitleBar = StratchRect.Top(0.5f, 0, _texTitleBar);
		if ((int)PuzzleModel.GUIResolution.y == 1136)
		{
			// On a 1136-pixel-high GUI resolution the title bar is stretched to about 1.18 times
			// its computed height.
			_rectTitleBar.height *= 1.1833333f;
		}

		//바닥 배경
		_texBottomBackground = LoadTexture("Common_BottomGears");
		_rectBottomBackground = StratchRect.BottomByFixedScale(0.5f, 1f, _texBottomBackground);

		//각 층의 타이틀
		string[] textureNames = new string[]{
			"MenuTitle_FloorB1",
			"MenuTitle_FloorLobby",
			"MenuTitle_Floor1st",
			"MenuTitle_Floor2nd",
			"MenuTitle_Floor3rd",
			"MenuTitle_Floor4th",
			"MenuTitle_Floor5th",
			"MenuTitle_Floor6th",
			"MenuTitle_Floor7th",
			"MenuTitle_Floor8th",
		};
		for (int i = 0; i < textureNames.Length; i++)
		{
			_texStageTitle[i] = LoadTexture(textureNames[i]);
		}

		//각 층의 스테이지 아이콘
		textureNames = new string[]{
			"SelectStageMenu_GearB1",
			"SelectStageMenu_GearLobby",
			"SelectStageMenu_Gear1st",
			"SelectStageMenu_Gear2nd",
			"SelectStageMenu_Gear3rd",
			"SelectStageMenu_Gear4th",
			"SelectStageMenu_Gear5th",
			"SelectStageMenu_Gear6th",
			"SelectStageMenu_Gear7th",
			"SelectStageMenu_Gear8th",
		};
		for (int i = 0; i < textureNames.Length; i++)
		{
			_texStageIcon[i] = LoadTexture(textureNames[i]);
		}

		//선택된 스테이지에 대한 표시
		_texStagePressed = LoadTexture("SelectStageMenu_SelectStageMarker");

		textureNames = new string[]{
			"SelectStageMenu_MedalBronze",
			"SelectStageMenu_MedalSilver",
			"SelectStageMenu_MedalGold",
		};
		for (int i = 0; i < textureNames.Length; i++)
		{
			_texMedal[i] = LoadTexture(textureNames[i]);
		}

		//잠금 상태
		_texLock = LoadTexture("SelectStageMenu_LockedStage");

		//비트박스, 타임어택 모드
		_texBeatIcon = LoadTexture("SelectStageMenu_MusicNoteMark");
		_texTimeIcon = LoadTexture("SelectStageMenu_TimeAttackMark");

		//이전, 다음 버튼
		_texPrev = LoadTexture("SelectStageMenu_PreviousButton");
		_texNext = LoadTexture("SelectStageMenu_NextButton");
		_rectPrev = GetResolution(StratchRect.Center(0.045f, 0.515f, _texPrev), StratchRect.Center(0.05f, 0.515f, _texPrev), StratchRect.Center(0.035f, 0.515f, _texPrev));
		_rectNext = GetResolution(StratchRect.Center(0.955f, 0.515f, _texNext), StratchRect.Center(0.95f, 0.515f, _texNext), StratchRect.Center(0.96f, 0.515f, _texNext));
		// The touch areas of the arrows are larger than the drawn arrows. Each is widened by half
		// its width on both sides (twice as wide in all) and by its full height above and below
		// (three times as tall).
		_rectPrevTouch = _rectPrev;
		{
			var offset = _rectPrevTouch.width * 0.5f;
			_rectPrevTouch.xMin -= offset;
			_rectPrevTouch.xMax += offset;
			offset = _rectPrevTouch.height;
			_rectPrevTouch.yMin -= offset;
			_rectPrevTouch.yMax += offset;
		}
		_rectNextTouch = _rectNext;
		{
			var offset = _rectNextTouch.width * 0.5f;
			_rectNextTouch.xMin -= offset;
			_rectNextTouch.xMax += offset;
			offset = _rectNextTouch.height;
			_rectNextTouch.yMin -= offset;
			_rectNextTouch.yMax += offset;
		}

		//배경
		Background.guiTexture.texture = LoadTexture("SelectStageMenu_BackGroundPlate");

		_minFloor = int.MaxValue;
		_maxFloor = int.MinValue;
		// Index i is checked as floor number i - 1, so permission for -1 unlocks B1 at index 0.
		// When no floor is permitted, _minFloor stays above _maxFloor and the layout loop in
		// CalcStagePositions draws nothing.
		for (int i = 0; i <= 9; i++)
		{
			if (PuzzleModel.Singleton.ClientData.GetFloorPermission(i - 1))
			{
				_minFloor = Mathf.Min(_minFloor, i);
				_maxFloor = Mathf.Max(_maxFloor, i);
			}
		}
		_currentPos = PuzzleModel.Singleton.ClientData.CurrentFloorNumber + 1;
		// Both ends equal the start position, so the easing that runs for the first 0.25 s leaves
		// the view where it is.
		_returnPos[0] = _currentPos;
		_returnPos[1] = _currentPos;

		CalcStagePositions(_currentPos);
	}

	protected override void Update()
	{
		base.Update();

		var touchCount = GetTouchCount();
		Vector2 currentTouchPoint;
		if (touchCount == 1)
		{
			currentTouchPoint = GetTouchPosition(0);
		}
		else
		{
			currentTouchPoint = Vector2.zero;
		}
		// A touch point is taken only when exactly one finger is down; with two or more the point
		// is zero and fails this test. Touches in the bottom tenth of the screen are ignored,
		// because screen y grows upward from the bottom.
		if (1 <= touchCount && 0.1f * Screen.height < currentTouchPoint.y)
		{
			if (!_isPushed)
			{
				_touchPosition = _currentPos;
				_touchFirstPoint = currentTouchPoint;
				_touchMovePoint = currentTouchPoint;

				_isPushed = true;
				_isDragged = false;
				_touchTime = 0;
			}
			else if (!currentTouchPoint.Equals(_touchMovePoint))
			{
				// A drag the full screen width moves 1.5 floors. Dragging right lowers the
				// position: 400 px right on an 800 px screen moves from 3 to 2.25.
				var dragFloors = ((currentTouchPoint.x - _touchFirstPoint.x) / Screen.width) * 1.5f;
				_currentPos = _touchPosition - dragFloors;
				_touchMovePoint = currentTouchPoint;
				if (!_isDragged)
				{
					var floor = Mathf.RoundToInt(_currentPos);
					//스테이지 조작?
					bool isTouchStage = false;
					// Screen y is flipped here to GUI coordinates, which grow downward, so the
					// point can be tested against the button and arrow rectangles. Only x is used
					// in the later drag-distance test, so the flip doesn't affect it.
					currentTouchPoint.y = Screen.height - currentTouchPoint.y;
					Vector2 guiTouchPoint = currentTouchPoint;
					for (int i = 0; i < 5; i++)
					{
						for (int j = 0; j < 4; j++)
						{
							int stageIndex = 4 * i + j;
							if (stageIndex < StageInfo.StageInfos[floor].Length)
							{
								var stageInfo = StageInfo.StageInfos[floor][stageIndex];
								if (stageInfo.ButtonPosition.Contains(guiTouchPoint))
								{
									isTouchStage = true;
									break;
								}
							}
						}
					}

					//이전 다음 버튼 READY!
					if ((_minFloor < _currentPos && _rectPrevTouch.Contains(guiTouchPoint))
						|| (_currentPos < _maxFloor && _rectNextTouch.Contains(guiTouchPoint)))
					{
						isTouchStage = true;
					}

					// A finger that starts on a stage or an active arrow becomes a drag only after
					// moving more than 2.5 mm. Anywhere else it becomes a drag at once. Until it
					// does, the layout isn't recomputed, so the floors don't follow the finger.
					if (isTouchStage)
					{
						//DPI를 이용해 2.5mm 이상 움직인 경우에만 드래그인 것으로 판단
						var dpi = Screen.dpi == 0 ? 96 : Screen.dpi;
						var dpmm = dpi / 25.4f;
						var standardMoveValue = dpmm * 2.5f;
						if (standardMoveValue < Mathf.Abs(currentTouchPoint.x - _touchFirstPoint.x))
						{
							_isDragged = true;
						}
					}
					else
					{
						_isDragged = true;
					}
				}
				else
				{
					CalcStagePositions(_currentPos);
				}
			}
			_touchTime += Time.deltaTime;
		}
		else if (_isPushed)
		{
			if (!_isDragged)
			{
				// A tap that never became a drag snaps back to the nearest whole floor before the
				// arrow areas are tested.
				_currentPos = Mathf.RoundToInt(_currentPos);
			}

			var lastTouchMovePoint = _touchMovePoint;
			lastTouchMovePoint.y = Screen.height - lastTouchMovePoint.y;
			if (_minFloor < _currentPos && !_isDragged && _rectPrevTouch.Contains(lastTouchMovePoint))
			{
				_returnElapsedTime = 0;
				_returnPos[0] = _currentPos;
				// A tap on the previous arrow starts a move to one floor lower, clamped at
				// _minFloor. The next branch does the same upward, clamped at _maxFloor.
				_returnPos[1] = Mathf.Max(_minFloor, Mathf.Round(_currentPos - 1));
				PlayFadeOutAudio();
			}
			else if (_currentPos < _maxFloor && !_isDragged && _rectNextTouch.Contains(lastTouchMovePoint))
			{
				_returnElapsedTime = 0;
				_returnPos[0] = _currentPos;
				_returnPos[1] = Mathf.Min(_maxFloor, Mathf.Round(_currentPos + 1));
				PlayFadeOutAudio();
			}
			else
			{
				_returnElapsedTime = 0;
				_returnPos[0] = _currentPos;
				var moveDistance = (_touchMovePoint.x - _touchFirstPoint.x);
				// A flick is shorter than 0.25 s and wider than 10% of the screen. It goes to the
				// next whole floor in the drag direction: from 3.3, a right flick gives 3 and a
				// left flick gives 4. Slower or shorter drags round to the nearest floor. Both
				// results are then clamped to the unlocked range.
				if (_touchTime < _returnDuration && 0.1f < Mathf.Abs(moveDistance / Screen.width))
				{
					_returnPos[1] = (0 < moveDistance) ? Mathf.FloorToInt(_currentPos) : Mathf.CeilToInt(_currentPos);
				}
				else
				{
					_returnPos[1] = Mathf.Round(_currentPos);
				}
				_returnPos[1] = Mathf.Max(_minFloor, Mathf.Min(_maxFloor, _returnPos[1]));
			}

			_isDragged = false;
			_isPushed = false;
			_touchTime = 0;

			// Every release saves the target floor, even when it didn't change.
			SaveCurrentState();
		}

		// The easing runs whenever the elapsed time is within 0.25 s, whether or not a finger is
		// down. Once the time passes that, _currentPos is left to the touch code.
		if (_returnElapsedTime <= _returnDuration)
		{
			_currentPos = EaseFloat.Out(_returnPos[0], _returnPos[1], _returnDuration, _returnElapsedTime);
			_returnElapsedTime += Time.deltaTime;
			CalcStagePositions(_currentPos);
		}
	}

	private void SaveCurrentState()
	{
		// Converts the floor index back to the stored floor number by subtracting one.
		PuzzleModel.Singleton.ClientData.CurrentFloorNumber = ((int)_returnPos[1]) - 1;
		PuzzleModel.Singleton.SaveToFileForClientData();
	}

	/// <summary>
	/// Recomputes, for every unlocked floor, the title rectangle and each stage's button, mode,
	/// lock, gear and medal rectangles, storing them on the shared StageInfo objects that Update
	/// and OnGUI read.
	/// </summary>
	private void CalcStagePositions(float pos)
	{
		for (int floor = _minFloor; floor <= _maxFloor; floor++)
		{
			int stageIndex = 0;
			float xOffset = 0;
			float yOffset = 0;
			// Each floor is shifted one unit per floor away from the current position, in the same
			// unit in which the title is centred at 0.5. At position 2.0, floor 3 is one unit to
			// the right and floor 1 one unit to the left. Fractional positions slide the pages
			// during a drag.
			var diff = floor - _currentPos;

			//층을 표시하는 타이틀
			_rectStageTitle[floor] = StratchRect.Center(0.5f + diff, 0.053f, _texStageTitle[floor]);

			// Stages fill a grid of 5 rows by 4 columns, row by row, so index = 4 * row + column.
			// Stages past the floor's count are skipped, and only the first 20 get a position.
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					stageIndex = 4 * i + j;
					if (stageIndex < StageInfo.StageInfos[floor].Length)
					{
						var stageInfo = StageInfo.StageInfos[floor][stageIndex];

						// GetResolution selects one of three variants for spacing and each
						// rectangle. The same choice is used for every stage.
						xOffset = GetResolution(0.2074f, 0.19f, 0.21518f);
						yOffset = GetResolution(0.1385f, 0.1425f, 0.1295f);

						stageInfo.ButtonPosition = GetResolution(
							StratchRect.Center(0.1865f + xOffset * j + diff, 0.2343f + yOffset * i, _texStagePressed),
							StratchRect.Center(0.2155f + xOffset * j + diff, 0.225f + yOffset * i, _texStagePressed),
							StratchRect.Center(0.177f + xOffset * j + diff, 0.25f + yOffset * i, _texStagePressed)
							);
						stageInfo.IconBeatAndTimePosition = GetResolution(
							StratchRect.CenterByFixedScale(0.2405f + xOffset * j + diff, 0.2685f + yOffset * i, _texTimeIcon),
							StratchRect.CenterByFixedScale(0.2620f + xOffset * j + diff, 0.2605f + yOffset * i, _texTimeIcon),
							StratchRect.CenterByFixedScale(0.2315f + xOffset * j + diff, 0.2830f + yOffset * i, _texTimeIcon)
							);
						stageInfo.IconLockPosition = GetResolution(
							StratchRect.CenterByFixedScale(0.1862f + xOffset * j + diff, 0.2380f + yOffset * i, _texLock),
							StratchRect.CenterByFixedScale(0.2150f + xOffset * j + diff, 0.2300f + yOffset * i, _texLock),
							StratchRect.CenterByFixedScale(0.1750f + xOffset * j + diff, 0.2550f + yOffset * i, _texLock)
							);
						stageInfo.IconGearPosition = GetResolution(
							StratchRect.CenterByFixedScale(0.1862f + xOffset * j + diff, 0.2415f + yOffset * i, _texStageIcon[floor]),
							StratchRect.CenterByFixedScale(0.2155f + xOffset * j + diff, 0.2310f + yOffset * i, _texStageIcon[floor]),
							StratchRect.CenterByFixedScale(0.1760f + xOffset * j + diff, 0.2566f + yOffset * i, _texStageIcon[floor])
							);
						stageInfo.IconMedalPosition = GetResolution(
							StratchRect.CenterByFixedScale(0.2300f + xOffset * j + diff, 0.2020f + yOffset * i, _texMedal[0]),
							StratchRect.CenterByFixedScale(0.2540f + xOffset * j + diff, 0.1920f + yOffset * i, _texMedal[0]),
							StratchRect.CenterByFixedScale(0.2230f + xOffset * j + diff, 0.2200f + yOffset * i, _texMedal[0])
							);
					}
				}
			}
		}
	}

	protected override void OnGUI()
	{
		GUI.skin = SkinCustom;

		// OnGUI can run several times per frame, so the blink timer advances only on Repaint
		// events to count each frame once.
		if (Event.current.type == EventType.Repaint) _playTime += Time.deltaTime;

		GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));

		//타이틀
		GUI.DrawTexture(_rectTitleBar, _texTitleBar);

		//총 Stage Medal
		DrawMyScoreOnGUI();

		//배경
		GUI.DrawTexture(_rectBottomBackground, _texBottomBackground);

		// The floor used for taps, arrows and the lobby check is the rounded position clamped to
		// the unlocked range.
		var currentFloor = Mathf.Max(_minFloor, Mathf.Min(_maxFloor, Mathf.RoundToInt(_currentPos)));
		var min = Mathf.Max(_minFloor, currentFloor - 1);
		var max = Mathf.Min(_maxFloor, currentFloor + 1);
		for (int floor = _minFloor; floor <= _maxFloor; floor++)
		{
			if (floor < min && max < floor)
			{
				break;
			}
			GUI.DrawTexture(_rectStageTitle[floor], _texStageTitle[floor]);

			int stageIndex = 0;
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					stageIndex = 4 * i + j;
					if (stageIndex < StageInfo.StageInfos[floor].Length)
					{
						var stageInfo = StageInfo.StageInfos[floor][stageIndex];

						// The button is drawn before the flag is tested, so stages stay visible
						// after a scene change has started, but further taps are ignored. The flag
						// is never cleared on this screen.
						if (StratchGUI.Button(stageInfo.ButtonPosition, null, _texStagePressed) && !_isPushedIconOnGUI)
						{
							// Unlocked stage: the chosen StageInfo is handed to SelectCardMenu2,
							// the floor is saved, and the card menu loads. Locked lobby stages
							// only show an information dialog. Locked stages elsewhere offer a
							// purchase when enough gold is held, or otherwise the shop.
							if (PuzzleModel.Singleton.ClientData.IsPaidStage(stageInfo.SerialNo))
							{
								_isPushedIconOnGUI = true;
								SelectCardMenu2.SI = stageInfo;
								PuzzleModel.Singleton.ClientData.CurrentFloorNumber = currentFloor - 1;
								PuzzleModel.Singleton.SaveToFileForClientData();
								PushSceneHistory(Application.loadedLevelName);
								SelectCardMenu2.ClearMyCTSFlag = true;
								LoadScene("SelectCardMenu", 0.7f);
							}
							else if (currentFloor == 1)
							{
								OS.ShowDialog(DialogManager.GetSentence("DIA_LOBBY_TITLE"), DialogManager.GetSentence("DIA_LOBBY_DESC"), DialogManager.GetSentence("DIA-YES"), this.gameObject, "DummyMethod");
							}
							else
							{
								if (stageInfo.RequiredGold <= PuzzleModel.Singleton.ClientData.Gold)
								{
									_openStageInfo = stageInfo;
									// The placeholder "AAA" in the localized text is replaced by
									// the stage's gold price. The dialog calls back OpenStage by
									// name with the chosen button.
									var message = DialogManager.GetSentence("STAGE_OPEN_DESC").Replace("AAA", stageInfo.RequiredGold.ToString());
									OS.ShowDialog(DialogManager.GetSentence("STAGE_OPEN_TITLE"), message, DialogManager.GetSentence("DIA-YES"), DialogManager.GetSentence("DIA-NO"), this.gameObject, "OpenStage");
								}
								else
								{
									var message = DialogManager.GetSentence("NEED_GOLD_STAGE").Replace("AAA", stageInfo.RequiredGold.ToString());
									OS.ShowDialog(DialogManager.GetSentence("NEED_GOLD"), message, DialogManager.GetSentence("DIA-YES"), DialogManager.GetSentence("DIA-NO"), this.gameObject, "GotoShop");
								}
							}
						}

						// Time attack takes precedence: a stage flagged as both shows only the
						// time icon, since both share one rectangle.
						if (stageInfo.IsTimeAttack)
						{
							GUI.DrawTexture(stageInfo.IconBeatAndTimePosition, _texTimeIcon);
						}
						else if (stageInfo.IsBeatBox)
						{
							GUI.DrawTexture(stageInfo.IconBeatAndTimePosition, _texBeatIcon);
						}
				
						if (PuzzleModel.Singleton.ClientData.IsPaidStage(stageInfo.SerialNo))
						{
							if (stageInfo.FloorNumber == 0 && !PuzzleModel.Singleton.ClientData.HasStageScore(stageInfo.SerialNo))
							{
								//output tutorial logo with blink
								if (((int)(_playTime / 0.85f) % 2) == 0)
								{
									GUI.DrawTexture(stageInfo.IconGearPosition, _texStageIcon[floor]);
								}
							}
							else
							{
								GUI.DrawTexture(stageInfo.IconGearPosition, _texStageIcon[floor]);
							}
						}
						else
						{
							GUI.DrawTexture(stageInfo.IconLockPosition, _texLock);
						}

						uint highScore;
						if (PuzzleModel.Singleton.ClientData.GetStageScore(stageInfo.SerialNo, out highScore))
						{
							// KindOfMedal is taken as 1 to 3, mapping to bronze, silver and gold
							// at indices 0 to 2.
							GUI.DrawTexture(stageInfo.IconMedalPosition, _texMedal[stageInfo.KindOfMedal(highScore) - 1]);
						}
					}
				}
			}
		}

		//이전 다음 버튼
		if (_minFloor < currentFloor)
		{
			GUI.DrawTexture(_rectPrev, _texPrev);
		}
		if (currentFloor < _maxFloor)
		{
			GUI.DrawTexture(_rectNext, _texNext);
		}

		DrawBottomIcon(true);

		GUILayout.EndArea();

		base.OnGUI();
	}

	/// <summary>
	/// Dialog callback for the unlock offer. The price is checked again against current gold,
	/// because the answer arrives after the dialog was opened. The stage is then marked paid, the
	/// gold deducted and the client data saved.
	/// </summary>
	public void OpenStage(string selectedButton)
	{
		if (selectedButton == "Yes")
		{
			if (_openStageInfo != null && _openStageInfo.RequiredGold <= PuzzleModel.Singleton.ClientData.Gold)
			{
				PuzzleModel.Singleton.ClientData.SetPaidStage(_openStageInfo.SerialNo);
				PuzzleModel.Singleton.ClientData.Gold -= _openStageInfo.RequiredGold;
				PuzzleModel.Singleton.SaveToFileForClientData();
				PrefetchProtectedGold();
			}
		}
	}

	/// <summary>
	/// Dialog callback for the not-enough-gold prompt. It sets the tap flag so no stage button
	/// reacts while the shop scene loads.
	/// </summary>
	public void GotoShop(string selectedButton)
	{
		if (selectedButton == "Yes")
		{
			_isPushedIconOnGUI = true;
			PushSceneHistory(Application.loadedLevelName);
			LoadScene("ShopMenu", 0.7f);
		}
	}
}

/// <summary>
/// Builds and draws a row of textures, one per character of a string, placed around a centre point.
/// AllocateTexture must be called before Center, and Center must be set before Draw, since both
/// read the arrays it creates.
/// </summary>
public class PriceTexture
{
	private Texture[] _textures;
	private Rect[] _rects;

	private float PureWidth
	{
		get
		{
			float ret = 0f;
			if (_textures != null)
			{
				foreach (var texture in _textures)
				{
					ret += texture.width;
				}
			}
			return ret;
		}
	}
	
	public void AllocateTexture(string str)
	{
		_textures = new Texture[str.Length];
		_rects = new Rect[str.Length];
		
		int index = 0;
		foreach (char letter in str)
		{
			// Each character selects a texture by name suffix, so "12" loads the textures for '1'
			// and '2'.
			_textures[index] = BaseMenu.LoadTexture("Common_StageNumber_" + letter);
			++index;
		}
	}
	
	public Vector2 Center
	{
		set
		{
			// Characters advance by their width times this scale, so neighbours overlap by 13% (or
			// 10% in the third variant) of a glyph's width.
			float scale = BaseMenu.GetResolution(0.87f, 0.87f, 0.9f);
			float fullPureWidth = 0;
			foreach (var texture in _textures)
			{
				Rect rect = StratchRect.Center(value.x, value.y, texture);
				fullPureWidth += rect.width * scale;
			}
			
			float advance = 0;
			int index = 0;
			foreach (var texture in _textures)
			{
				Rect rect = StratchRect.Center(value.x, value.y, texture);
				// Each glyph is centred on the point and then shifted left by half the total
				// scaled width, minus half its own width, plus the advance so far. For two 20-px
				// glyphs at scale 0.87, the total is 34.8. The first shifts left by 7.4 and spans
				// -17.4 to 2.6 around the centre. The second shifts right by 10 and spans 0 to 20.
				float offset = (fullPureWidth / 2) + advance - (rect.width / 2);
				rect.xMin -= offset;
				rect.xMax -= offset;
				advance -= rect.width * scale;
				_rects[index++] = rect;
			}
		}
	}
	
	public void Draw()
	{
		for (int i = 0; i < _textures.Length; ++i)
		{
			GUI.DrawTexture(_rects[i], _textures[i]);
		}
	}
}
