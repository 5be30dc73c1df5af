/*
 * Shows a horizontally scrolling list of ten floors, indexed 0 to 9, where index i is floor i-1
 * (basement, lobby, then 1st to 8th). Update turns a single touch into a fractional position
 * _currentPos while the finger drags. When the finger lifts, Update eases that position to a whole
 * index over 0.25 seconds and saves it. CalcFloorPositionAndPercentageFloor lays out, shrinks and
 * fades each floor card around that position and caches the floor's completion percentage. OnGUI
 * draws only the three cards nearest the rounded position. Tapping the centred card enters the
 * floor, offers to buy it, warns, or offers the shop; tapping a neighbour animates to it.
 * OpenFloor and GotoShop are dialog callbacks.
 */
using UnityEngine;

public class SelectFloorMenu : BaseMenu {
	#region TEXTURE & RECT
	private Texture _texBottomBackground;
	private Rect _rectBottomBackground;
	
	private Texture _texTitleBar;
	private Rect _rectTitleBar;
	
	private Texture _texTopGears;
	private Rect _rectTopGears;
	
	/// <summary>
	/// Slot i holds floor i-1, so slot 0 is the basement and slot 1 the lobby.
	/// </summary>
	private Texture[] _texFloors = new Texture[10];
	private Rect[] _rectFloors = new Rect[10];
	private Color[] _colorFloors = new Color[10];
	
	private Texture _texGaugeFrame;
	private Rect _rectGaugeFrame;
	
	private Texture _texGaugeNextFloor;
	private Rect _rectGaugeNextFloor;
	
	private Texture _texGaugeBarLightBlue;
	private Texture _texGaugeBarYellow;
	private Rect _rectGaugeBar;
	#endregion
	private string _strPercentageFloor = string.Empty;
	private float _posPercentageFloor = 0.83f;
	/// <summary>
	/// A value of -1 marks a floor whose completion percentage has not been fetched yet; each entry
	/// is filled on first view.
	/// </summary>
	private float[] _floorPercentage = new float[] {
		-1, -1, -1, -1, -1, -1, -1, -1, -1, -1
	};
	
	public GUISkin SkinCustom;
	
	/// <summary>
	/// A fractional index into the floor arrays; whole numbers centre one floor.
	/// </summary>
	private float _currentPos = 1;
	private bool _isPushed = false;
	private Vector2 _touchFirstPoint = Vector2.zero;
	private Vector2 _touchMovePoint = Vector2.zero;
	private float _touchPosition;
	private bool _isDragged = false;
	
	private const float _returnDuration = 0.25f;
	/// <summary>
	/// Slot 0 is where the ease starts and slot 1 the whole index it ends at.
	/// </summary>
	private float[] _returnPos = new float[2];
	private float _returnElapsedTime = 0;
	/// <summary>
	/// Set when a neighbour tap has already chosen an ease target, so that the next release keeps
	/// that target.
	/// </summary>
	private bool _isPrevNextFloorButton = false;
	
	private bool _isLoadingOnGUI = false;
	
	/// <summary>
	/// -2 means no floor is pending purchase; OpenFloor accepts only -1 or higher.
	/// </summary>
	private int _buyFloorNumber = -2;
	
	protected override void Awake() {
		base.Awake();
		_isPushed = false;
		// Loads the client data before Start, which reads the current floor and the floor
		// permissions from it.
		PuzzleModel.Singleton.LoadFromFileForClientData();
	}
	
	protected override void Start() {
		base.Start();
		InitBottomIcon(true);

		// TEXTURE & RECT FOR BOTTOM ICONS
		_texBottomBackground = LoadTexture("Common_BottomGears");
		_rectBottomBackground = StratchRect.BottomByFixedScale(0.5f, 1, _texBottomBackground);
		
		// TEXTURE & RECT FOR PLATE AND FLOORS
		LoadFloorTextures();
		Background.guiTexture.texture = LoadTexture("SelectFloorMenu_BackGroundPlate");
		
		// TEXTURE & RECT FOR MENUTITLE AND UPPERGEARS
		_texTitleBar = LoadTexture("SelectFloorMenu_MenuTitle");
		_rectTitleBar = StratchRect.Top(0.5f, 0, _texTitleBar);
		if((int)PuzzleModel.GUIResolution.y == 1136) _rectTitleBar.height *= 1.1833333f;
		_texTopGears = LoadTexture("CreditMenu_UpperGears");
		_rectTopGears = StratchRect.TopByFixedScale(0.5f, 0, _texTopGears);
		
		_texGaugeFrame = LoadTexture("SelectFloorMenu_GaugeBase");
		_texGaugeNextFloor = LoadTexture("SelectFloorMenu_GaugePassLine");
		_texGaugeBarLightBlue = LoadTexture("SelectFloorMenu_GaugeBarBlue");
		_texGaugeBarYellow = LoadTexture("SelectFloorMenu_GaugeBarYellow");
		
		_posPercentageFloor = GetResolution<float>(0.82604166f, 0.8173828125f, 0.831875f);
		_rectGaugeFrame = GetResolution<Rect>(
			StratchRect.Center(0.5f, 0.8177083f, _texGaugeFrame),
			StratchRect.Center(0.5f, 0.8105469f, _texGaugeFrame),
			StratchRect.Center(0.5f, 0.825f, _texGaugeFrame));
		_rectGaugeNextFloor = GetResolution<Rect>(
			StratchRect.Center(0.5f, 0.8177083f, _texGaugeNextFloor),
			StratchRect.Center(0.5f, 0.8105469f, _texGaugeNextFloor),
			StratchRect.Center(0.5f, 0.825f, _texGaugeNextFloor));
		_rectGaugeBar = GetResolution<Rect>(
			StratchRect.Center(0.5f, 0.8167083f, _texGaugeBarLightBlue),
			StratchRect.Center(0.5f, 0.8095469f, _texGaugeBarLightBlue),
			StratchRect.Center(0.5f, 0.824f, _texGaugeBarLightBlue));
		
		// Converts the saved floor number to an index; start and target are equal, so the first
		// ease in Update keeps the list still.
		_currentPos = PuzzleModel.Singleton.ClientData.CurrentFloorNumber + 1;
		_returnPos[0] = _currentPos;
		_returnPos[1] = _currentPos;
		Debug.Log("LoadCurrentPos = " + _currentPos);
		
		CalcFloorPositionAndPercentageFloor(_currentPos);
	}
	
	/// <summary>
	/// Locked floors get the "_Locked" variant; this runs again after a purchase so the unlocked
	/// image replaces it.
	/// </summary>
	private void LoadFloorTextures() {
		string[] strFloors = {
			"SelectFloorMenu_Floor_B", "SelectFloorMenu_Floor_Lobby", 
			"SelectFloorMenu_Floor_1st", "SelectFloorMenu_Floor_2nd", "SelectFloorMenu_Floor_3rd", 
			"SelectFloorMenu_Floor_4th", "SelectFloorMenu_Floor_5th", "SelectFloorMenu_Floor_6th", 
			"SelectFloorMenu_Floor_7th", "SelectFloorMenu_Floor_8th", 
		};
		for(int i = 0; i < strFloors.Length; ++i) {
			if(PuzzleModel.Singleton.ClientData.GetFloorPermission(i - 1)) {
				_texFloors[i] = LoadTexture(strFloors[i]);
			} else {
				_texFloors[i] = LoadTexture(strFloors[i] + "_Locked");
			}
		}
	}
	
	private void SaveCurrentState() {
		// Saves the eased target rather than the live position; for example, a target of 3 stores
		// floor 2.
		PuzzleModel.Singleton.ClientData.CurrentFloorNumber = (int)_returnPos[1] - 1;
		PuzzleModel.Singleton.SaveToFileForClientData();
	}
	
	private void CalcFloorPositionAndPercentageFloor(float pos) {
		float width = GetResolution<float>(0.57604166f, 0.56152344f, 0.57625f);
		// The rounded position is clamped to 0..9 to pick the floor whose percentage is shown.
		int current = Mathf.Max(0, Mathf.Min(9, Mathf.RoundToInt(pos)));
		for(int i = 0; i < _texFloors.Length; ++i) 
		{
			// Each index step moves a card half a screen; for example, with pos 1 the card at
			// index 2 is centred at x 1.0 and the one at index 0 at x 0.0.
			_rectFloors[i] = StratchRect.CenterByFixedScale(0.5f + 0.5f * (i - pos), width, _texFloors[i]);
			// Cards fade and shrink with distance; at distance 1, alpha is 0.6, so each side loses
			// 20% of the width. Beyond 2.25 steps, alpha stays at the 0.1 floor.
			float alpha = Mathf.Max(1.0f - Mathf.Abs(0.4f * (i - pos)), 0.1f);
			float subW = (1 - alpha) * _rectFloors[i].width * 0.5f;
			float subH = (1 - alpha) * _rectFloors[i].height * 0.5f;
			_rectFloors[i].xMin += subW;
			_rectFloors[i].xMax -= subW;
			_rectFloors[i].yMin += subH;
			_rectFloors[i].yMax -= subH;
			_colorFloors[i] = new Color(1, 1, 1, alpha);
		}
		// The percentage is fetched only the first time a floor becomes current, then reused.
		if(_floorPercentage[current] < 0) {
			_floorPercentage[current] = PuzzleModel.Singleton.ClientData.GetFloorCompletedPercentage(current - 1);
			Debug.Log("Floor=" + current + ", P=" + _floorPercentage[current]);
		}
		_strPercentageFloor = string.Format("{0}%", _floorPercentage[current]);
	}
	
	protected override void Update() {
		base.Update();
		
		// Convert mouse to finger touch
		int touchCount = GetTouchCount();
		Vector2 touchPoint;
		if(touchCount == 1) touchPoint = GetTouchPosition(0);
		else touchPoint = Vector2.zero;

		// A touch in the lowest tenth of the screen height (y counted from the bottom, as the
		// later flip shows) is treated like no touch and ends the drag.
		if(touchCount == 1 && Screen.height * 0.1f < touchPoint.y) {
			// Moving //
			if(_isPushed == false) { // First
				_touchPosition = _currentPos;
				_touchFirstPoint = touchPoint; 
				_touchMovePoint = touchPoint; // 좌표의 변화가 없을 경우를 대비해서
				_isPushed = true;
				_isDragged = false;
			}
			else if(touchPoint.Equals(_touchMovePoint) == false) {
				// The threshold is 2.5 mm in pixels, using 96 dpi when the screen reports none; at
				// 96 dpi that is about 9.4 px.
				float dpi = Screen.dpi == 0.0f ? 96.0f : Screen.dpi;
				float dragThreshold = ((dpi / 25.4f) * 2.5f);
				
				// Dragging a full screen width moves two indices, which matches the half-screen
				// spacing in the layout so the cards follow the finger; dragging left increases
				// the position.
				float canvasDist = (touchPoint.x - _touchFirstPoint.x) / Screen.width * 2.0f;
				_currentPos = _touchPosition - canvasDist;
				_touchMovePoint = touchPoint;
				
				int currentFloor = Mathf.RoundToInt(_currentPos);
				bool clickedCurrentFloor = false;
				// Flips y into GUI coordinates so it can be tested against the card rects.
				touchPoint.y = Screen.height - touchPoint.y;
				for(int i = 0; i < _texFloors.Length; ++i) {
					if(currentFloor - 1 <= i && i <= currentFloor + 1) {
						if(_rectFloors[i].Contains(touchPoint)) { clickedCurrentFloor = true; break; }
					}
				}

				// A move that starts on one of the visible cards counts as a drag only past the
				// threshold, so small finger movement still allows a tap; any move elsewhere is a
				// drag at once.
				if(clickedCurrentFloor) {
					if(dragThreshold < Mathf.Abs(touchPoint.x - _touchFirstPoint.x)) _isDragged = true;
				} else {
					_isDragged = true;
				}
				
				if(_isDragged) CalcFloorPositionAndPercentageFloor(_currentPos);
			}
		} else {
			// Finished Moving //
			if(_isPushed) { 
				// A release without a drag snaps the position back to a whole index.
				if(!_isDragged) _currentPos = Mathf.RoundToInt(_currentPos);
				_isDragged = false;
				_isPushed = false;
				if(!_isPrevNextFloorButton) {
					_returnElapsedTime = 0;
					_returnPos[0] = _currentPos;
					_returnPos[1] = Mathf.Min(9, Mathf.Max(0, Mathf.Round(_currentPos)));
				} else {
					_isPrevNextFloorButton = false;
				}
				// Every release saves the target floor, including one set by a neighbour tap.
				SaveCurrentState();
			}
			// The ease runs until 0.25 seconds have passed since its target was set, and relays
			// out the cards each frame.
			if(_returnElapsedTime <= _returnDuration) {
				_currentPos = EaseFloat.Out(_returnPos[0], _returnPos[1], _returnDuration, _returnElapsedTime);
				_returnElapsedTime += Time.deltaTime;
				CalcFloorPositionAndPercentageFloor(_currentPos);
			}
		}
	}
	
	protected override void OnGUI() {
		GUI.skin = SkinCustom;
		GUILayout.BeginArea(new Rect(0.0f, 0.0f, Screen.width, Screen.height));

		GUI.DrawTexture(_rectTopGears, _texTopGears);
		GUI.DrawTexture(_rectTitleBar, _texTitleBar);
		
		DrawMyScoreOnGUI();

		// BOTTOM
		GUI.DrawTexture(_rectBottomBackground, _texBottomBackground);

        Color oldColor = GUI.color;
		// Floors
        int currentFloor = Mathf.RoundToInt(_currentPos);
		for(int i = 0; i < _texFloors.Length; ++i) {
			// Only the centred card and its two neighbours are drawn and clickable.
			if(currentFloor - 1 <= i && i <= currentFloor + 1) {
                GUI.color = _colorFloors[i];
				// Clicks are ignored while a scene is loading or a drag is in progress.
				if(StratchGUI.Button(_rectFloors[i], _texFloors[i]) && !_isLoadingOnGUI && !_isDragged) {
					if(currentFloor == i) {
						if(PuzzleModel.Singleton.ClientData.GetFloorPermission(i - 1)) {
							_isLoadingOnGUI = true;
							PuzzleModel.Singleton.ClientSlotNo = 0;
							PuzzleModel.Singleton.LoadFromFileForClientData();
							PushSceneHistory(Application.loadedLevelName);
							LoadScene("SelectStageMenu", 0.7f);
							OS.LogEvent("SelectFloor", "Floor", (i-1).ToString());
						} else if(2 <= i && PuzzleModel.Singleton.ClientData.GetFloorPermission(i-2) == false) {
							OS.ShowDialog(DialogManager.GetSentence("FLOOR_WARNING_TITLE"), 
								DialogManager.GetSentence("FLOOR_WARNING_DESC"), 
								DialogManager.GetSentence("DIA-YES"), 
								gameObject, "DummyMethod");
						} else if(FloorInfo.PriceOfFloor[i] <= PuzzleModel.Singleton.ClientData.Gold) {
                            // Remembers which floor the purchase dialog is about, for the
                            // OpenFloor callback.
                            _buyFloorNumber = i - 1;
							uint cost = FloorInfo.PriceOfFloor[i];
							// The "AAA" marker in the sentence is replaced with the price.
							string msg = DialogManager.GetSentence("FLOOR_OPEN_DESC").Replace("AAA", cost.ToString());
							OS.ShowDialog(DialogManager.GetSentence("FLOOR_OPEN_TITLE"), msg, 
								DialogManager.GetSentence("DIA-YES"), DialogManager.GetSentence("DIA-NO"), 
								gameObject, "OpenFloor");
						} else {
							uint cost = FloorInfo.PriceOfFloor[i];
							string msg = DialogManager.GetSentence("NEED_GOLD_FLOOR").Replace("AAA", cost.ToString());
							OS.ShowDialog( // NEED GOLD
								DialogManager.GetSentence("NEED_GOLD"), 
								msg, 
								DialogManager.GetSentence("DIA-YES"), 
								DialogManager.GetSentence("DIA-NO"),
								gameObject, "GotoShop");
						}
					} else {
						// A neighbour tap starts an ease from the current position to that card's
						// index.
						_returnElapsedTime = 0;
						_returnPos[0] = _currentPos; // 종료된 지점
						_returnPos[1] = Mathf.Min(9, Mathf.Max(0, i)); // 종료될 지점
						_isPrevNextFloorButton = true;
						PlayFadeOutAudio();
					}
				}
			}
		}
        GUI.color = oldColor;
		
		// The completion gauge is drawn only for unlocked floors.
		if(0 <= currentFloor && currentFloor <= 9 && PuzzleModel.Singleton.ClientData.GetFloorPermission(currentFloor - 1)) {
			GUI.DrawTexture(_rectGaugeFrame, _texGaugeFrame);
			Rect gaugeBarRect = _rectGaugeBar;
			// The bar width is scaled by the percentage; for example, 40 keeps 40% of the full
			// bar.
			gaugeBarRect.width *= _floorPercentage[currentFloor] / 100.0f;
			// The bar is blue below the percentage needed for the next floor and yellow at or
			// above it.
			GUI.DrawTexture(gaugeBarRect, _floorPercentage[currentFloor] < FloorInfo.PercentageOfNextFloor[currentFloor] ? _texGaugeBarLightBlue : _texGaugeBarYellow);
			// The next-floor marker appears only for indices 1 to 8, and is centred where the bar
			// would end at the required percentage.
			if(1 <= currentFloor && currentFloor <= 8) {
				Rect nextFloorBarRect = _rectGaugeBar;
				nextFloorBarRect.width *= FloorInfo.PercentageOfNextFloor[currentFloor] / 100.0f;
				_rectGaugeNextFloor.center = new Vector2(nextFloorBarRect.xMax, _rectGaugeNextFloor.center.y);
				GUI.DrawTexture(_rectGaugeNextFloor, _texGaugeNextFloor);
			}
			_dialogFont.DrawCenterStringOnGUI(0.5f, _posPercentageFloor, _strPercentageFloor, 0, true);
		}
		
		DrawBottomIcon(true);
		
		GUILayout.EndArea();
		base.OnGUI();
	}
	
	/// <summary>
	/// Checks the gold again before charging. On purchase it unlocks the floor, marks the floor's
	/// first stage as paid, deducts the price, saves, and reloads the textures so the card appears
	/// unlocked.
	/// </summary>
	public void OpenFloor(string selectedButton) {
		if(selectedButton == "Yes" && -1 <= _buyFloorNumber) {
            if(FloorInfo.PriceOfFloor[_buyFloorNumber + 1] <= PuzzleModel.Singleton.ClientData.Gold) {
                PuzzleModel.Singleton.ClientData.SetFloorPermission(_buyFloorNumber, true);
                PuzzleModel.Singleton.ClientData.SetPaidStage(StageInfo.StageInfos[_buyFloorNumber + 1][0].SerialNo);
                PuzzleModel.Singleton.ClientData.Gold -= FloorInfo.PriceOfFloor[_buyFloorNumber + 1];
                PuzzleModel.Singleton.SaveToFileForClientData();
                PrefetchProtectedGold();
                LoadFloorTextures();
			}
		}
	}
	
	/// <summary>
	/// Only the "Yes" label leads anywhere; the current scene is pushed first so the shop can
	/// return to it.
	/// </summary>
	public void GotoShop(string selectedButton) {
		if(selectedButton == "Yes") {
			_isLoadingOnGUI = true;
			PushSceneHistory(Application.loadedLevelName);
			LoadScene("ShopMenu", 0.7f);
		}
	}
}
