/*
 * Runs an in-scene editor for a gear puzzle stage and keeps the scene in step with the shared
 * PuzzleModel.Singleton. Each frame, Update reads mouse and keyboard input to orbit, pan and zoom
 * the camera, and to place, select, drag, nudge, rotate, re-depth and delete parts. OnGUI draws
 * one of four screens, chosen by _showMenuIndex: the left and right tool columns, the parts
 * palette, the material list or the background list. OnPostRender then draws the selection box,
 * grid and relationship overlays. Many edits call PushUndo before changing the model,
 * CalcRelationShipOfGears after, and CancelPushUndo when nothing changed. Awake restores camera,
 * light and background from the current stage before Start runs the base setup and the post-load
 * step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Editor screen built on PuzzleBase; it reuses the base camera box, zoom and referee fields and
/// overrides the Unity lifecycle methods and ZoomDelta.
/// </summary>
public sealed class PuzzleManager : PuzzleBase
{
	/// <summary>
	/// Selects the screen: 0 is the main tools with scene interaction, 1 is the parts palette, 2 is
	/// materials (opened by the right mouse button) and 3 is backgrounds. Update skips all scene
	/// input while it is non-zero, and Escape sets it back to 0.
	/// </summary>
	private int _showMenuIndex = 0;
	/// <summary>
	/// World-space point under the cursor when a selection drag began; comparing it with the last
	/// drag point on release decides whether the undo entry is kept.
	/// </summary>
	private Vector3 _mouseMovePositionInitially;
	/// <summary>
	/// Screen position at the drag press, used only for the 4-pixel dead zone before movement
	/// starts.
	/// </summary>
	private Vector3 _mouseMoveScreenPositionInitially;
	/// <summary>
	/// True from the drag press until the cursor first moves more than 4 pixels; after that every
	/// held frame moves the selection.
	/// </summary>
	private bool _mouseMoveScreenPositionDelay;

	/// <summary>
	/// Dialog helpers. Each one answers IsActivated, can be closed with Inactivate and draws itself
	/// through DrawL0 while IsShowL0 is set; HideAllDialog closes them all before a new one opens.
	/// </summary>
	private _New _new;
	private _Load _load;
	private _SaveAs _saveAs;
	private _Delete _delete;
	private _Play _play;
	private _Result _result;
	private _Rename _rename;
	private _Lighting _lighting;
	private _LoadFromDisk _loadFromDisk;
	private _GenerateResources _generateResources;

	/// <summary>
	/// Conversation text for the current stage, filled by LoadDialogs; null hides the read-only
	/// text area on the main screen.
	/// </summary>
	private string _dialog;
	private uint _viewLevel;
	/// <summary>
	/// True between a left press made with objects selected and the matching release; it gates the
	/// drag and release branches in Update.
	/// </summary>
	private bool _isMoveObject;
	/// <summary>
	/// Selected-object count, refreshed at the top of each main-screen Update and again after a
	/// click, so the drag test later in the same frame sees the new selection.
	/// </summary>
	private int _countOfSelectedObject;
	/// <summary>
	/// Object and gear counters filled together by CalcCountsOfObjects and shown in the status
	/// line; they only change when that method runs.
	/// </summary>
	private int _allObjCount;
	private int _allGearCount;
	private int _normalGearCount;
	private int _fixedGearCount;
	private int _staticGearCount;
	private int _easyGearCount;
	private int _veryEasyGearCount;
	/// <summary>
	/// Object whose values fill the property fields. DrawLeftTool sets it from the model's selected
	/// object after comparing it with last frame's value, so the text buffers are only written back
	/// to the object they were loaded from.
	/// </summary>
	private GameObject _selObject;
	/// <summary>
	/// Tab flips this; when false, OnGUI returns before drawing anything, including the base GUI.
	/// </summary>
	private bool _isShowGUI = true;
	/// <summary>
	/// Local mirror of the "Act. Lights" toggle; it is passed to the model's SetLightMovement only
	/// when the toggle changes.
	/// </summary>
	private bool _isLightMove = true;

	/// <summary>
	/// Text buffers for the property fields. Each follows one pattern: while its named control has
	/// keyboard focus, its text is parsed and written to the object; otherwise it is reloaded from
	/// the object every frame.
	/// </summary>
	private string _strX = string.Empty;
	private string _strY = string.Empty;
	private string _strR = string.Empty;
	private string _strScale = string.Empty;
	private string _strWorkArea = string.Empty;
	private string _strTimeLimit = string.Empty;
	private string _strOffsetZ = string.Empty;
	private string _strSnapAndGrid = string.Empty;
	private string _strBeatCycle = string.Empty;
	/// <summary>
	/// One buffer per beat of a BeatGear, in the form "offset-cycle-volume".
	/// </summary>
	private string[] _strBeats = { string.Empty, string.Empty, string.Empty, string.Empty };
	private string _strStrength = string.Empty;
	private string _strDestinationAngle = string.Empty;
	private string _strArrowAngle = string.Empty;
	private string _strAudioName = string.Empty;
	private string _strBeatScaleAndElasticity = string.Empty;
	private string _strLampColor = string.Empty;
	private string _strLampRange = string.Empty;
	private string _strLampIntensity = string.Empty;
	private string _strLampStartPosition = string.Empty;
	private string _strLampEndPosition = string.Empty;
	private string _strLampDuration = string.Empty;
	private string _strLevel = string.Empty;

	/// <summary>
	/// Scroll offsets of the material and background lists, kept between openings of those screens.
	/// </summary>
	private Vector2 _positionMaterialList = Vector2.zero;
	private Vector2 _positionBackgroundList = Vector2.zero;

	/// <summary>
	/// Static, so it outlives this component: one scroll position per palette tab, created on first
	/// use in DrawParts.
	/// </summary>
	private static List<Vector2> _loadPartPositions = null;
	/// <summary>
	/// Static palette tab index, recomputed from the last used prefab name in Awake and in the
	/// _currentPrefabName setter.
	/// </summary>
	private static int _tabIndex = 0;
	/// <summary>
	/// Static counter raised on each Fit with two or more neighbouring gear parts, so repeated
	/// presses of F rotate which pair of neighbours is used.
	/// </summary>
	private static int _fitFactor = 0;

	/// <summary>
	/// Forwards to the model, so the chosen placement prefab lives in PuzzleModel rather than in
	/// this component.
	/// </summary>
	private string _lastUsedPrefabName
	{
		get {
			return PuzzleModel.Singleton.LastUsedPrefabName;
		}
		set {
			PuzzleModel.Singleton.LastUsedPrefabName = value;
		}
	}

	/// <summary>
	/// Setting it also moves the palette to the tab holding that caption; Mathf.Max turns any
	/// negative lookup result into tab 0.
	/// </summary>
	private string _currentPrefabName
	{
		get {
			return _lastUsedPrefabName;
		}
		set {
			_tabIndex = Mathf.Max(0, PuzzleManagerCaptions.FindTabIndexFromCaption(value));
			_lastUsedPrefabName = value;
		}
	}

	/// <summary>
	/// Applies a pending resolution change, builds the dialog helpers, then restores background,
	/// lights, camera position, angle and zoom from the current stage. The dialog objects must
	/// exist before Update or OnGUI run, because both dereference them.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// Play 도중 모드 변환
		var _MODEL = PuzzleModel.Singleton;
		// A request with positive width and height is applied once and then reset to Vector2.zero,
		// so a later Awake does not apply it again.
		var _RESOLUTION = _MODEL.PlayResolutionFromManager;
		if (0 < _RESOLUTION.x && 0 < _RESOLUTION.y) {
			Screen.SetResolution(Mathf.RoundToInt(_RESOLUTION.x), Mathf.RoundToInt(_RESOLUTION.y), _MODEL.PlayFullScreen);
			_MODEL.PlayResolutionFromManager = Vector2.zero;
		}

		// All ten dialogs are created here; AreDialogsOpened and HideAllDialog assume none of them
		// is null.
		_new = new _New();
		_load = new _Load();
		_saveAs = new _SaveAs();
		_delete = new _Delete();
		_play = new _Play();
		_result = new _Result();
		_rename = new _Rename();
		_lighting = new _Lighting();
		_loadFromDisk = new _LoadFromDisk();
		_generateResources = new _GenerateResources();

		// Stage 기본값으로 카메라 위치 초기화
		_cameraBoxMoveAngle = _MODEL.CurrentStage.CameraAngle;
		_cameraBoxMoveAngleAtTouch = _MODEL.CurrentStage.CameraAngle;

		// Stage 기본값으로 광원 초기화
		this.SetBackground(_MODEL.CurrentStage.Background);
		this.SetAmbientLightOfScene(_MODEL.CurrentStage.AmbientLight);
		this.SetMainLightOfScene(_MODEL.CurrentStage.MainLightColor, _MODEL.CurrentStage.MainLightIntensity);
		this.SetReflectedLightOfScene(_MODEL.CurrentStage.ReflectedLightColor, _MODEL.CurrentStage.ReflectedLightIntensity);

		// Camera 위치 초기화
		this.SetCameraPosition(_MODEL.CurrentStage.InitCameraPosition);
		this.SetCameraAngle(_MODEL.CurrentStage.CameraAngle);
		this.SetZoomRatio(_MODEL.CurrentStage.InitZoomRatio, true);

		// ShowDepth의 초기화
		_MODEL.ShowDepth = _MODEL.ShowDepth0 | _MODEL.ShowDepth1 | _MODEL.ShowDepth2 | _MODEL.ShowDepth3 | _MODEL.ShowDepth4 | _MODEL.ShowDepth5;

		// CurrentPrefabName의 Tab Index계산
		_tabIndex = Mathf.Max(0, PuzzleManagerCaptions.FindTabIndexFromCaption(_lastUsedPrefabName));
	}

	/// <summary>
	/// 다이얼로그가 열려있는 경우를 판단한다
	/// </summary>
	private bool AreDialogsOpened()
	{
		// True if any one of the ten dialogs is active; Update uses it to ignore scene clicks and
		// wheel zoom while a dialog is open.
		return _new.IsActivated() || _load.IsActivated() || _saveAs.IsActivated() || _delete.IsActivated() || _play.IsActivated() || _result.IsActivated() || _rename.IsActivated() || _lighting.IsActivated() || _loadFromDisk.IsActivated() || _generateResources.IsActivated();
	}

	/// <summary>
	/// 다이얼로그를 모두 숨긴다
	/// </summary>
	private void HideAllDialog()
	{
		// Closes every dialog, so at most one is open after a tool button opens its own.
		_new.Inactivate();
		_load.Inactivate();
		_saveAs.Inactivate();
		_delete.Inactivate();
		_play.Inactivate();
		_result.Inactivate();
		_rename.Inactivate();
		_lighting.Inactivate();
		_loadFromDisk.Inactivate();
		_generateResources.Inactivate();
	}

	/// <summary>
	/// Runs after Awake: base setup, undo-stack adjustment, referee list, scene background colour,
	/// then the post-load step that loads the dialog text and the object counts.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		// 초기 Undo/Redo 스택에서 최신 Stack항목에 추가하는 장치를 무력화시키는 메서드 실행
		PuzzleModel.Singleton.CancelPushUndoNoRedo();

		// Builds the referee list that OnGUI averages into the completion percentage.
		SetRefereesFromModelObjects();
		SetBackgroundColorOfScene(PuzzleModel.Singleton.CurrentStage.BackgroundColor);

		// 부스터 발동
		PuzzleBase.Singleton.PostprocessAfterLoading();
	}

	/// <summary>
	/// Per-frame input. Escape is handled first; the remaining scene input runs only on the main
	/// screen. Mouse work is limited to the middle strip between the tool columns, while key
	/// shortcuts are checked afterwards in one else-if chain, so at most one shortcut acts per
	/// frame.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		var _MODEL = PuzzleModel.Singleton;

		// In a palette screen Escape only returns to the main screen; on the main screen it ends
		// any drag, closes dialogs and clears the selection.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (_showMenuIndex == 1 || _showMenuIndex == 2 || _showMenuIndex == 3) {
				_showMenuIndex = 0;
			} else {
				_isMoveObject = false;
				HideAllDialog();
				_MODEL.UnselectAllObjects();
			}
		}

		// Palette screens take all input through their own GUI, so scene editing stops here.
		if (_showMenuIndex != 0) {
			return;
		}

		this._countOfSelectedObject = _MODEL.GetCountOfSelectedObjects();

		// Mouse input counts only when the cursor is more than 120 pixels from both side edges,
		// which keeps clicks on the 100-pixel tool columns from reaching the scene.
		if (120 < Input.mousePosition.x && Input.mousePosition.x < Screen.width - 120) {
			// Ctrl and the middle button pressed in either order (or together) record the orbit
			// anchor and the starting angle; clearing _isCameraBoxMove keeps the pan branch below
			// from running.
			if (Input.GetKeyDown(KeyCode.LeftControl) && Input.GetMouseButton(2) ||
				Input.GetKey(KeyCode.LeftControl) && Input.GetMouseButtonDown(2) ||
				Input.GetKeyDown(KeyCode.LeftControl) && Input.GetMouseButtonDown(2)) {

				_mousePositionAtLeftControl = Input.mousePosition;
				_cameraBoxMoveAngleAtTouch = _cameraBoxMoveAngle;

				_isCameraBoxMove = false;
			} else if (Input.GetMouseButtonDown(2)) {
				_mouseMovePosition = Input.mousePosition;
				_cameraBoxMovePosition = _cameraBox.transform.localPosition;
				_cameraBoxMoveAngleAtTouch = _cameraBoxMoveAngle;

				_isCameraBoxMove = true;
			}

			// Each frame the box's roll eases back toward identity by a factor of deltaTime*8; the
			// orbit branch below overrides it while Ctrl+middle is held.
			_cameraBox.transform.localRotation = Quaternion.Lerp(_cameraBox.transform.localRotation, Quaternion.identity, Time.deltaTime * 8f);

			// Orbit: the cursor offset from the anchor is divided by the shorter screen side and
			// clamped to ±1, then scaled to ±85 degrees. On a 1920x1080 screen, moving 540 pixels
			// down gives a ratio of 0.5 and adds 42.5 degrees to the angle at touch; the sum is
			// clamped to 0..135. The horizontal ratio only rolls the box about z while held.
			if (Input.GetKey(KeyCode.LeftControl) && Input.GetMouseButton(2)) {
				var _DISTANCE = Mathf.Min(Screen.width, Screen.height);
				var _RATIO_X = Mathf.Max(-1f, Mathf.Min((Input.mousePosition.x - _mousePositionAtLeftControl.x) / _DISTANCE, 1f));
				var _RATIO_Y = Mathf.Max(-1f, Mathf.Min((_mousePositionAtLeftControl.y - Input.mousePosition.y) / _DISTANCE, 1f));
				var _ARC_X_DELTA = _RATIO_X * 85;
				var _ARC_Y_DELTA = _RATIO_Y * 85;
				var _ARC_TOTAL = _cameraBoxMoveAngleAtTouch + _ARC_Y_DELTA;

				_ARC_TOTAL = Mathf.Max(0f, Mathf.Min(135f, _ARC_TOTAL));

				_cameraBoxMoveAngle = _ARC_TOTAL;
				SetCameraAngle(_ARC_TOTAL);
				_cameraBox.transform.localRotation = Quaternion.Euler(0f, 0f, _ARC_X_DELTA);
			} else if (Input.GetMouseButton(2) && _isCameraBoxMove) {
				Vector3 _CAMERA_BOX_POSITION = _cameraBoxMovePosition;
				_CAMERA_BOX_POSITION.x += (_mouseMovePosition.x - Input.mousePosition.x) / 35f;
				_CAMERA_BOX_POSITION.z += ((_mouseMovePosition.y - Input.mousePosition.y) / 35f);
				_cameraBox.transform.localPosition = _CAMERA_BOX_POSITION;
			} else if (_showMenuIndex == 0 && !ComboBox.IsFocusBlock && !this.AreDialogsOpened()) {
				if (Input.GetMouseButtonDown(0)) {
					// The click is projected onto the plane of the current depth,
					// DepthGap*CurrentDepth high, and an effect prefab is spawned there as
					// feedback.
					Vector3 _POSITION_CLICK = GetPositionFromScreenPoint(Input.mousePosition, Part.DepthGap * _MODEL.CurrentDepth);

					GameObject _EFFECT = Resources.Load("Prefabs/Effect/BlessedGlyph", typeof(GameObject)) as GameObject;
					Instantiate(_EFFECT, _POSITION_CLICK, Quaternion.identity);

					// Alt+click places a new object of the last used prefab at the clicked point
					// instead of selecting.
					if (Input.GetKey(KeyCode.LeftAlt)) {
						var _PLACE_POSITION = GetPositionFromScreenPoint(Input.mousePosition, Part.DepthGap * _MODEL.CurrentDepth);

						// 스냅을 사용한다면
						if (_MODEL.UseSnap) {
							var _STEP = _MODEL.CurrentStage.GridAndSnap;
							// Snapping rounds x and z to the nearest multiple of the grid step:
							// with step 0.5, x = 1.37 becomes round(2.74)*0.5 = 1.5.
							_PLACE_POSITION.x = Mathf.Round(_PLACE_POSITION.x / _STEP) * _STEP;
							_PLACE_POSITION.z = Mathf.Round(_PLACE_POSITION.z / _STEP) * _STEP;
						}

						GameObject _SELOBJ = null;
						// If AddObject yields no object, the block below is skipped and nothing
						// else changes.
						_SELOBJ = _MODEL.AddObject(_lastUsedPrefabName, new Vector2(_PLACE_POSITION.x, _PLACE_POSITION.z), _MODEL.CurrentDepth, true);
						if (_SELOBJ) {
							Part _SELOBJ_PART = _SELOBJ.GetComponent<Part>();

							// Pivot이고 빈 자리라면
							if (_SELOBJ_PART is Pivot) {
								_SELOBJ_PART.RandomRotate();

								// 기어가 놓여있는 곳인가? ===> 기어에 맞추기
								GameObject _GEAR = _MODEL.PickupGearObject(_SELOBJ_PART.Position2D, _SELOBJ_PART.Depth);
								if (_GEAR) {
									Part _PART = _GEAR.GetComponent<Part>();
									_SELOBJ_PART.Position2D = _PART.Position2D;
								}
							}

							// Referee라면 모델에서 참조 읽어서 설정하기
							if (_SELOBJ_PART is IReferee) {
								SetRefereesFromModelObjects();
							}

							// Placement leaves nothing selected, so the drag test later this frame
							// finds no selection and does not start a move.
							_MODEL.CalcRelationShipOfGears();
							_MODEL.UnselectAllObjects();
							this.CalcCountsOfObjects();
						}
					} else {
						// With "In Grid" on, the hit test is limited to the current depth;
						// otherwise -1 is passed as the depth.
						GameObject _CLICKED = GetGameObjectFromScreenPoint(Input.mousePosition, _MODEL.InGrid ? _MODEL.CurrentDepth : -1);
						if (_CLICKED) {
							Part _CLICKED_PART = _CLICKED.GetComponent<Part>();
							// A hit counts only if its depth's bit is set in ShowDepth, so parts
							// on hidden depths cannot be selected; depths outside 0..5 never
							// match.
							if (((_CLICKED_PART.Depth == 0) && (0 != (_MODEL.ShowDepth & _MODEL.ShowDepth0))) ||
									((_CLICKED_PART.Depth == 1) && (0 != (_MODEL.ShowDepth & _MODEL.ShowDepth1))) ||
									((_CLICKED_PART.Depth == 2) && (0 != (_MODEL.ShowDepth & _MODEL.ShowDepth2))) ||
									((_CLICKED_PART.Depth == 3) && (0 != (_MODEL.ShowDepth & _MODEL.ShowDepth3))) ||
									((_CLICKED_PART.Depth == 4) && (0 != (_MODEL.ShowDepth & _MODEL.ShowDepth4))) ||
									((_CLICKED_PART.Depth == 5) && (0 != (_MODEL.ShowDepth & _MODEL.ShowDepth5)))) {
								// Shift keeps the existing selection and adds the clicked part to
								// it.
								if (!(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))) {
									_MODEL.UnselectAllObjects();
								}

								_CLICKED_PART.IsSelected = true;

								//  클릭한 대상을 배치 도구 선택으로 지정하기
								if (_MODEL.IsAutoSelectPrefab) {
									_currentPrefabName = _CLICKED.name;
								}
							}
						}
					}

					// Recounted here so the drag test below sees a selection made by this same
					// click.
					this._countOfSelectedObject = _MODEL.GetCountOfSelectedObjects();
				} else if (Input.GetAxis("Mouse ScrollWheel") > 0f) {
					this.ZoomDelta(-1.66f);
				} else if (Input.GetAxis("Mouse ScrollWheel") < 0f) {
					this.ZoomDelta(1.66f);
				}
			}

			// A left press with any selection starts a drag. The undo entry is pushed up front and
			// dropped on release if nothing moved.
			if (Input.GetMouseButtonDown(0) && 0 < this._countOfSelectedObject) {
				_MODEL.PushUndo();

				_isMoveObject = true;
				_mouseMovePosition = GetPositionFromScreenPoint(Input.mousePosition, _MODEL.CurrentDepth * Part.DepthGap);
				_mouseMovePositionInitially = _mouseMovePosition;
				_mouseMoveScreenPositionInitially = Input.mousePosition;
				_mouseMoveScreenPositionDelay = true;
			} else if (Input.GetMouseButton(0) && _isMoveObject) {

				// 지연이 시간으로는 애매해서 이동 거리로 한번 
				if (!_mouseMoveScreenPositionDelay || 4f < Vector3.Distance(_mouseMoveScreenPositionInitially, Input.mousePosition)) {
					_mouseMoveScreenPositionDelay = false;

					Vector3 _MOVED_POSITION = GetPositionFromScreenPoint(Input.mousePosition, _MODEL.CurrentDepth * Part.DepthGap);
					Vector3 _POS_DIFF = _MOVED_POSITION - _mouseMovePosition;
					_MODEL.MoveSelectedObjects(new Vector2(_POS_DIFF.x, _POS_DIFF.z));

					_mouseMovePosition = _MOVED_POSITION;
				}
			} else if (Input.GetMouseButtonUp(0) && _isMoveObject) {
				// If no step was applied, including a release inside the 4-pixel dead zone, the
				// last point still equals the start and the undo entry is discarded; otherwise
				// gear relationships are recomputed once at the end.
				if (_mouseMovePositionInitially.Equals(_mouseMovePosition)) {
					_MODEL.CancelPushUndo();
				} else {
					_MODEL.CalcRelationShipOfGears();
				}

				_isMoveObject = false;
			}
			// Arrow keys nudge the selection by 0.03 units, or 1 unit with Left Shift, each press
			// with its own undo entry and relationship update.
			if (Input.GetKeyDown(KeyCode.LeftArrow) && 0 < this._countOfSelectedObject) {
				_MODEL.PushUndo();
				_MODEL.MoveSelectedObjects(new Vector2(Input.GetKey(KeyCode.LeftShift) ? -1f : -0.03f, 0f));
				_MODEL.CalcRelationShipOfGears();
			} else if (Input.GetKeyDown(KeyCode.RightArrow) && 0 < this._countOfSelectedObject) {
				_MODEL.PushUndo();
				_MODEL.MoveSelectedObjects(new Vector2(Input.GetKey(KeyCode.LeftShift) ? 1f : 0.03f, 0f));
				_MODEL.CalcRelationShipOfGears();
			} else if (Input.GetKeyDown(KeyCode.UpArrow) && 0 < this._countOfSelectedObject) {
				_MODEL.PushUndo();
				_MODEL.MoveSelectedObjects(new Vector2(0f, Input.GetKey(KeyCode.LeftShift) ? 1f : 0.03f));
				_MODEL.CalcRelationShipOfGears();
			} else if (Input.GetKeyDown(KeyCode.DownArrow) && 0 < this._countOfSelectedObject) {
				_MODEL.PushUndo();
				_MODEL.MoveSelectedObjects(new Vector2(0f, Input.GetKey(KeyCode.LeftShift) ? -1f : -0.03f));
				_MODEL.CalcRelationShipOfGears();
			}
		}

		// The Delete key and the shortcuts below read Input directly, so they act whatever the
		// cursor position and even while a GUI text field has keyboard focus. Referees are rebuilt
		// before relationships and counts so that removed referees drop out.
		if (Input.GetKeyDown(KeyCode.Delete)) {
			_MODEL.PushUndo();
			_MODEL.RemoveSelectedObjects();
			this.SetRefereesFromModelObjects();
			_MODEL.CalcRelationShipOfGears();
			this.CalcCountsOfObjects();
		} else {
			// Ctrl+A selects all, Ctrl+Z undoes and Ctrl+Shift+Z redoes; after undo or redo the
			// object set may differ, so referees and counts are rebuilt.
			if (Input.GetKeyDown(KeyCode.A) && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))) {
				_MODEL.SelectAllObjects();
			} else if (Input.GetKeyDown(KeyCode.Z) && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
					   && !(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))) {
				_MODEL.Undo();
				this.SetRefereesFromModelObjects();
				this.CalcCountsOfObjects();
			} else if (Input.GetKeyDown(KeyCode.Z) && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
					   && (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))) {
				_MODEL.Redo();
				this.SetRefereesFromModelObjects();
				this.CalcCountsOfObjects();
			} else if (Input.GetKeyDown(KeyCode.PageDown)) {
				_MODEL.PushUndo();
				_MODEL.RotateSelectedObjects(Input.GetKey(KeyCode.LeftShift) ? 10f : 0.3f);
			} else if (Input.GetKeyDown(KeyCode.PageUp)) {
				_MODEL.PushUndo();
				_MODEL.RotateSelectedObjects(Input.GetKey(KeyCode.LeftShift) ? -10f : -0.3f);
			} else if (Input.GetKeyDown(KeyCode.F)) {
				this.Fit(this._selObject);
			} else if (Input.GetKeyDown(KeyCode.S) && 0 < this._countOfSelectedObject) {
				// S snaps the selection to the grid, and only when something is selected.
				this.Snap();
			} else if (Input.GetKeyDown(KeyCode.Home)) {
				// Home and End raise or lower the shown object's OffsetZ by 0.1.
				this.UpAndDown(0.1f);
			} else if (Input.GetKeyDown(KeyCode.End)) {
				this.UpAndDown(-0.1f);
			} else if (Input.GetKeyDown(KeyCode.LeftBracket)) {
				this.ShiftPart(-1);
			} else if (Input.GetKeyDown(KeyCode.RightBracket)) {
				this.ShiftPart(+1);
			} else if (Input.GetMouseButtonDown(1)) {
				_showMenuIndex = 2;
			} else if (Input.GetKeyDown(KeyCode.Alpha0) || Input.GetKeyDown(KeyCode.BackQuote)) {
				SetDepth(0);
			} else if (Input.GetKeyDown(KeyCode.Alpha1)) {
				SetDepth(1);
			} else if (Input.GetKeyDown(KeyCode.Alpha2)) {
				SetDepth(2);
			} else if (Input.GetKeyDown(KeyCode.Alpha3)) {
				SetDepth(3);
			} else if (Input.GetKeyDown(KeyCode.Alpha4)) {
				SetDepth(4);
			} else if (Input.GetKeyDown(KeyCode.Alpha5)) {
				SetDepth(5);
			} else if (Input.GetKeyDown(KeyCode.Equals)) {
				this._cameraBoxMoveAngle += 5f;
				this.SetCameraAngle(this._cameraBoxMoveAngle);
			} else if (Input.GetKeyDown(KeyCode.Minus)) {
				this._cameraBoxMoveAngle -= 5f;
				this.SetCameraAngle(this._cameraBoxMoveAngle);
			} else if (Input.GetKeyDown(KeyCode.D) && 0 < this._countOfSelectedObject) {
				_MODEL.PushUndo();
				_MODEL.OffsetDepthOfSelectedObjects(-1);
				_MODEL.CalcRelationShipOfGears();
			} else if (Input.GetKeyDown(KeyCode.U) && 0 < this._countOfSelectedObject) {
				_MODEL.PushUndo();
				_MODEL.OffsetDepthOfSelectedObjects(+1);
				_MODEL.CalcRelationShipOfGears();
			} else if (Input.GetKeyDown(KeyCode.Tab)) {
				// Tab shows or hides the whole GUI.
				_isShowGUI = !_isShowGUI;
			} else if (Input.GetKeyDown(KeyCode.L) && 0 < this._countOfSelectedObject) {
				_MODEL.PushUndo();
				_MODEL.SetLockOfSelectedGears(true);
			} else if (Input.GetKeyDown(KeyCode.W)) {
				this.ToggleAlertLightOfScene();
			} else if (Input.GetKeyDown(KeyCode.F1) && 0 < this._countOfSelectedObject) {
				_MODEL.PushUndo();
				_MODEL.SetEasyLevelOfSelectedGears(0);
				this.CalcCountsOfObjects();
			} else if (Input.GetKeyDown(KeyCode.F2) && 0 < this._countOfSelectedObject) {
				_MODEL.PushUndo();
				_MODEL.SetEasyLevelOfSelectedGears(1);
				this.CalcCountsOfObjects();
			} else if (Input.GetKeyDown(KeyCode.F3) && 0 < this._countOfSelectedObject) {
				_MODEL.PushUndo();
				_MODEL.SetEasyLevelOfSelectedGears(2);
				this.CalcCountsOfObjects();
			} else if (Input.GetKeyDown(KeyCode.F4) && 0 < this._countOfSelectedObject) {
				_MODEL.PushUndo();
				_MODEL.SetEasyLevelOfSelectedGears(3);
				this.CalcCountsOfObjects();
			} else if (Input.GetKeyDown(KeyCode.I)) {
				_viewLevel = (_viewLevel + 1) % 4;

				_MODEL.PushUndo();
				if (0 < _viewLevel) {
					_MODEL.SetActiveOfAllGears(false);
					_MODEL.SetActiveOfFixedGears(true);

					switch (_viewLevel) {
						case 1:
							_MODEL.SetActiveOfEasyGears(true, 1);
							break;

						case 2:
							_MODEL.SetActiveOfEasyGears(true, 1);
							_MODEL.SetActiveOfEasyGears(true, 2);
							break;

						case 3:
							_MODEL.SetActiveOfEasyGears(true, 1);
							_MODEL.SetActiveOfEasyGears(true, 2);
							_MODEL.SetActiveOfEasyGears(true, 3);
							break;
					}
				} else {
					_MODEL.SetActiveOfAllGears(true);
				}
				_MODEL.CalcRelationShipOfGears();
			}
		}
	}

	/// <summary>
	/// Fills all seven counters in one model call; it is called after anything that changes the
	/// object set or easy levels.
	/// </summary>
	private void CalcCountsOfObjects()
	{
		PuzzleModel.Singleton.GetKindCountsOfObject(out _allObjCount, out _allGearCount, out _normalGearCount, out _fixedGearCount, out _staticGearCount, out _easyGearCount, out _veryEasyGearCount);
	}
	
	/// <summary>
	/// Draws the active screen, then the main-screen overlays (user, version, completion, dialog
	/// text, status line, message), then the title shown on every screen, then the base GUI.
	/// </summary>
	protected override void OnGUI()
	{
		if (!_isShowGUI) {
			return;
		}
		
		GUI.skin = SkinCustom;

		switch (_showMenuIndex) {
			case 0:
				this.DrawLeftTool();
				this.DrawRightTool();
				break;
			case 1:
				this.DrawParts();
				break;
			case 2:
				this.DrawMaterials();
				break;
			case 3:
				this.DrawBackgrounds();
				break;
		}

		GUI.contentColor = new Color(0.6f, 0.6f, 0.6f);

		var _MODEL = PuzzleModel.Singleton;

		if (_showMenuIndex == 0) {
			// An empty user ID is shown as "Anonymous"; the label moves 106 pixels to the right
			// while the New dialog is open.
			var _USER_NAME = (string.Empty != _MODEL.User.ID) ? _MODEL.User.ID : "Anonymous";
			GUI.Label(new Rect(117 + (_new.IsActivated() ? 106 : 0), 3, Screen.width, 20), _USER_NAME);
			GUI.Label(new Rect(0, 3, Screen.width - 120 + 3, 20), "Version "+PuzzleModel.Version, SkinCustom.customStyles[3]);

			// Completion is the mean of every referee's ratio: referees at 1.0 and 0.5 give 0.75,
			// shown as "75.0%". The guard avoids dividing by a zero count.
			if (0 < this._refereeObjects.Count) {
				var _COMPLETE = 0f;
				foreach (var referee in this._refereeObjects) {
					_COMPLETE += referee.GetCompleteRatio();
				}

				this._completeRatio = _COMPLETE / this._refereeObjects.Count;
				GUI.Label(new Rect(0, 23, Screen.width - 120 + 3, 20), string.Format("{0:F01}", this._completeRatio * 100) + "%", SkinCustom.customStyles[3]);
			}

			// Disabling the GUI around the text area shows the dialog text without letting it be
			// edited.
			if (null != _dialog) {
				GUI.enabled = false;
				GUI.TextArea(new Rect(0, 43, Screen.width - 4 - 110, 110), _dialog, SkinCustom.customStyles[7]);
				GUI.enabled = true;
			}

			// For a selected Gear, one entry per gear part is appended, its CheckTeeth divided by
			// this frame's deltaTime with two decimals, for example ", r0=12.50".
			string _STRING_INFO = string.Empty;
			if (_selObject) {
				var _GEAR = _selObject.GetComponent<Gear>();
				if (_GEAR) {
					var _COUNTER = 0;
					foreach (var e in _GEAR.GearParts) {
						_STRING_INFO += ", r" + _COUNTER++ + "=" + string.Format("{0:F02}", e.CheckTeeth / Time.deltaTime);
					}
				}
			}

			// The two percentages use only the non-fixed gears: 10 gears with 2 fixed and 2 easy
			// show "25.0%". They are left out when every gear is fixed, which would divide by
			// zero.
			if (0 < _allGearCount) {
				GUI.Label(new Rect(117, Screen.height - 23, Screen.width, 20), "object " + _allObjCount +
						  "p, all_gear " + _allGearCount + "p, normal_gear " + _normalGearCount + "p, static_gear " + _staticGearCount +
						  "p, easy_gear " + _easyGearCount + "p, very_easy_gear " + _veryEasyGearCount + "p, " +
						  ((_allGearCount - _fixedGearCount != 0) ? string.Format("({0:F01}%, ", (float) _easyGearCount / (_allGearCount - _fixedGearCount) * 100) : string.Empty) +
						  ((_allGearCount - _fixedGearCount != 0) ? string.Format("{0:F01}%)", (float) _veryEasyGearCount / (_allGearCount - _fixedGearCount) * 100) : string.Empty)
						  );
			} else {
				GUI.Label(new Rect(117, Screen.height - 23, Screen.width, 20), "object " + _allObjCount + "p");
			}

			var _NAME = (_selObject) ? _selObject.name : string.Empty;
			GUI.Label(new Rect(117, Screen.height - 42, Screen.width, 20), _NAME + _STRING_INFO);
			if (_MODEL.IsShowMessage) {
				GUI.enabled = false;
				GUI.TextArea(new Rect(0, Screen.height - 110 - 5, Screen.width - 4 - 110, 110), _MODEL.Message, SkinCustom.customStyles[0]);
				GUI.enabled = true;
			}
		}

		// Drawn for every screen, including the palettes.
		var _TITLE = "[ " + _MODEL.CurrentGroupTitle + " ] - " + _MODEL.CurrentStage.Title;
		GUI.Label(new Rect(0, 3, Screen.width, 20), _TITLE, SkinCustom.customStyles[1]);
		if (1 == _viewLevel) {
			GUI.Label(new Rect(0, 23, Screen.width, 20), "-- no card --", SkinCustom.customStyles[1]);
		} else if (2 == _viewLevel) {
			GUI.Label(new Rect(0, 23, Screen.width, 20), "-- EASY card --", SkinCustom.customStyles[1]);
		} else if (3 == _viewLevel) {
			GUI.Label(new Rect(0, 23, Screen.width, 20), "-- VERY EASY card --", SkinCustom.customStyles[1]);
		}
		// An Escape event clears keyboard focus, so the focused field's buffer is reloaded from
		// the model on the next frame instead of being written back.
		if (Event.current.keyCode == KeyCode.Escape) {
			GUIUtility.keyboardControl = 0;
		}

		// Keeps a GUITexture background centred and the size of the screen, resizing it only when
		// the screen size differs from its inset.
		if (null != Background) {
			var _GUI_TEXTURE = Background.GetComponent<GUITexture>();
			if (_GUI_TEXTURE) {
				if (_GUI_TEXTURE.pixelInset.width != Screen.width || _GUI_TEXTURE.pixelInset.height != Screen.height) {
					_GUI_TEXTURE.pixelInset = new Rect(-Screen.width / 2, -Screen.height / 2, Screen.width, Screen.height);
				}
			}
		}

		// Called last, so the base GUI is drawn after this screen's controls.
		base.OnGUI();
	}

	/// <summary>
	/// Runs after the camera renders: selection box always, info marks and relationships only at
	/// view level 0, grid only when enabled.
	/// </summary>
	void OnPostRender()
	{
		PuzzleModel _MODEL = PuzzleModel.Singleton;

		_MODEL.DrawSelectedBox();

		if (_MODEL.IsShowInfoMark && _viewLevel == 0) {
			_MODEL.DrawInfoMark();
		}

		if (_MODEL.UseGrid) {
			this.DrawGrid(_MODEL.CurrentStage.WorkArea, _MODEL.CurrentDepth, _MODEL.CurrentStage.GridAndSnap);
		}

		if (_MODEL.IsShowRelationship && _viewLevel == 0) {
			_MODEL.DrawRelationship();
		}
	}

	/// <summary>
	/// 그리드 - OpenGL로 그리기
	/// </summary>
	/// <param name='r'>
	/// R.
	/// </param>
	/// <param name='depth'>
	/// Depth.
	/// </param>
	/// <param name='step'>
	/// Step.
	/// </param>
	private void DrawGrid(Rect r, int depth, float step)
	{
		// Lines are drawn on the plane y = depth*DepthGap; the rect's x maps to world x and its y
		// maps to world z.
		Color c = new Color(0.35f, 0.35f, 0.35f, 0.4f);
		float height = depth * Part.DepthGap;

		// Rows are drawn outward from z = 0 in each direction, so a line always passes through the
		// origin and through every multiple of step, which are the points snapping rounds to. At
		// each crossing a 0.3-unit tick is drawn along x. The step must be positive or these loops
		// do not end; the Snap & Grid field only accepts positive values.
		for (float y = 0f; y <= r.yMax; y += step) {
			Utilities.Draw3DLine(new Vector3(r.xMin, height, y), new Vector3(r.xMax, height, y), c);

			for (float x = 0f; r.xMin <= x; x -= step) {
				Utilities.Draw3DLine(new Vector3(x - 0.15f, height, y), new Vector3(x + 0.15f, height, y), c);
			}
			for (float x = 0f; x <= r.xMax; x += step) {
				Utilities.Draw3DLine(new Vector3(x - 0.15f, height, y), new Vector3(x + 0.15f, height, y), c);
			}
		}

		// Rows below the origin; the row at z = 0 is drawn in both passes. With yMin = -3 and step
		// 1 this draws z = 0, -1, -2, -3.
		for (float y = 0f; r.yMin <= y; y -= step) {
			Utilities.Draw3DLine(new Vector3(r.xMin, height, y), new Vector3(r.xMax, height, y), c);

			for (float x = 0f; r.xMin <= x; x -= step) {
				Utilities.Draw3DLine(new Vector3(x - 0.15f, height, y), new Vector3(x + 0.15f, height, y), c);
			}
			for (float x = 0f; x <= r.xMax; x += step) {
				Utilities.Draw3DLine(new Vector3(x - 0.15f, height, y), new Vector3(x + 0.15f, height, y), c);
			}
		}

		// Columns to the right of x = 0, each with 0.3-unit ticks along z at every row position.
		for (float x = 0f; x <= r.xMax; x += step) {
			Utilities.Draw3DLine(new Vector3(x, height, r.yMin), new Vector3(x, height, r.yMax), c);

			for (float z = 0f; z <= r.yMax; z += step) {
				Utilities.Draw3DLine(new Vector3(x, height, z - 0.15f), new Vector3(x, height, z + 0.15f), c);
			}
			for (float z = 0f; r.yMin <= z; z -= step) {
				Utilities.Draw3DLine(new Vector3(x, height, z - 0.15f), new Vector3(x, height, z + 0.15f), c);
			}
		}

		// Columns to the left of the origin, mirroring the pass above.
		for (float x = 0f; r.xMin <= x; x -= step) {
			Utilities.Draw3DLine(new Vector3(x, height, r.yMin), new Vector3(x, height, r.yMax), c);

			for (float z = 0f; z <= r.yMax; z += step) {
				Utilities.Draw3DLine(new Vector3(x, height, z - 0.15f), new Vector3(x, height, z + 0.15f), c);
			}
			for (float z = 0f; r.yMin <= z; z -= step) {
				Utilities.Draw3DLine(new Vector3(x, height, z - 0.15f), new Vector3(x, height, z + 0.15f), c);
			}
		}
	}

	private void DrawLeftTool()
	{
		// Draws the left column at x = 10, 100 pixels wide, advancing _LBL_Y per row. The focused
		// control name is read once, before any field is drawn, and drives the parse-or-reload
		// choice for each text field.
		PuzzleModel _MODEL = PuzzleModel.Singleton;

		// Reset on every main-screen draw.
		ComboBox.IsFocusBlock = false;
		GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
		GUI.contentColor = new Color(0.6f, 0.6f, 0.6f);

		var _CONTROL_NAME = GUI.GetNameOfFocusedControl();

		var _LBL_Y = 7;
		// Opening a dialog first closes the others, so only one is shown at a time.
		if (GUI.Button(new Rect(10, _LBL_Y, 100, 20), "New")) {
			this.HideAllDialog();
			_new.IsShowL0 = true;
		}

		if (_new.IsShowL0) {
			_new.DrawL0();
		}

		_LBL_Y += 25;
		// Load asks the server for the group list in a coroutine and opens the dialog with no
		// group chosen; the IsActivated check stops a second request while the dialog is open.
		if (GUI.Button(new Rect(10, _LBL_Y, 100, 20), "Load") && !_load.IsActivated()) {
			this.HideAllDialog();
			_MODEL.Message = "전체 퍼즐 목록을 요청합니다.";
			StartCoroutine(_load.Groups.QueryToServer("LoadPuzzleGroupList"));
			_load.SelectedL0 = -1;   // 그룹은 선택하지 않는다
			_load.IsShowL0 = true;
		}

		if (_load.IsShowL0) {
			_load.DrawL0();
		}

		_LBL_Y += 25;
		// The Harddisk loader exists only in the editor; elsewhere the same row shows a greyed
		// box.
		if (Application.isEditor) {
			if (GUI.Button(new Rect(10, _LBL_Y, 100, 20), "Harddisk") && !_load.IsActivated()) {
				this.HideAllDialog();
				_MODEL.Message = "하드디스크에서 퍼즐 목록을 불러옵니다.";
				_loadFromDisk.SelectedL0 = -1;   // 그룹은 선택하지 않는다
				_loadFromDisk.IsShowL0 = true;
			}

			if (_loadFromDisk.IsShowL0) {
				_loadFromDisk.DrawL0();
			}
		} else {
			GUI.Box(new Rect(10, _LBL_Y, 100, 20), "Harddisk", SkinCustom.customStyles[4]);
		}

		_LBL_Y += 25;
		// Save is disabled for the HARDDISK group.
		if (!_MODEL.CurrentGroupTitle.Equals("HARDDISK")) {
			if (GUI.Button(new Rect(10, _LBL_Y, 100, 20), "Save")) {
				this.HideAllDialog();

				// A stage with nonzero group and stage numbers is saved in place: objects
				// serialized to JSON, modified time set, then sent to the server. Otherwise Save
				// behaves like Save As, with the dialog top at 82, which is this button's row (7 +
				// 3*25).
				if (_MODEL.CurrentStage.PuzzleGroupNo != 0 && _MODEL.CurrentStage.PuzzleStageNo != 0) {
					_MODEL.CurrentStage.Contents = _MODEL.GetJsonOfObjects();
					_MODEL.CurrentStage.ModifiedTime = DateTime.Now;
					StartCoroutine(_MODEL.CurrentStage.QueryToServer("SavePuzzleStage", "[" + _MODEL.CurrentStage.Title + "] 스테이지를 서버에 저장하였습니다."));

					// 에디터상에서 서버DB할때 하드디스크도 싱크되도록 처리
					if (Application.isEditor && _MODEL.IsSyncToHD) {
						// In the editor with "Sync. to HD" on, the stage is also written under
						// Assets/Resources/Stages; a file name that trims to just ".bytes" is
						// skipped.
						var _FILENAME = _MODEL.CurrentStage.GetDiskFileName();
						if (!_FILENAME.Trim().Equals(".bytes")) {
							_MODEL.CurrentStage.SaveToFile(Application.dataPath + "/Resources/Stages/" + _FILENAME);
							_MODEL.Message = "[" + _MODEL.CurrentStage.Title + "] 스테이지가 HARDDISK와 싱크되었습니다.";
						}
					}
				} else {
					_saveAs.Top = 82;
					_MODEL.Message = "전체 퍼즐 목록을 요청합니다.";
					StartCoroutine(_saveAs.Groups.QueryToServer("LoadPuzzleGroupList"));
					_saveAs.SelectedL0 = -1;   // 그룹은 선택하지 않는다
					_saveAs.IsShowL0 = true;
				}
			}
		} else {
			GUI.Box(new Rect(10, _LBL_Y, 100, 20), "Save", SkinCustom.customStyles[4]);
		}

		_LBL_Y += 25;
		if (GUI.Button(new Rect(10, _LBL_Y, 100, 20), "Save As") && !_load.IsActivated()) {
			this.HideAllDialog();
			// 107 is this button's row (7 + 4*25), so the dialog opens beside it.
			_saveAs.Top = 107;
			_MODEL.Message = "전체 퍼즐 목록을 요청합니다.";
			StartCoroutine(_saveAs.Groups.QueryToServer("LoadPuzzleGroupList"));
			_saveAs.SelectedL0 = -1;   // 그룹은 선택하지 않는다
			_saveAs.IsShowL0 = true;
		}

		if (_saveAs.IsShowL0) {
			_saveAs.DrawL0();
		}

		_LBL_Y += 25;
		if (!_MODEL.CurrentGroupTitle.Equals("HARDDISK")) {
			// Deletion starts from the server's group list, like Load and Save As.
			if (GUI.Button(new Rect(10, _LBL_Y, 100, 20), "Delete Stage") && !_load.IsActivated()) {
				this.HideAllDialog();
				_MODEL.Message = "스테이지를 삭제합니다.";
				StartCoroutine(_delete.Groups.QueryToServer("LoadPuzzleGroupList"));
				_delete.SelectedL0 = -1;   // 그룹은 선택하지 않는다
				_delete.IsShowL0 = true;
			}

			if (_delete.IsShowL0) {
				_delete.DrawL0();
			}
		} else {
			GUI.Box(new Rect(10, _LBL_Y, 100, 20), "Delete Stage", SkinCustom.customStyles[4]);
		}

		_LBL_Y += 25;
		// Play is offered only when the stage contains objects.
		if (0 < _MODEL.GetCountOfObjects()) {
			if (GUI.Button(new Rect(10, _LBL_Y, 100, 20), "Play") && !_play.IsActivated()) {
				this.HideAllDialog();
				_play.SelectedL0 = -1;   // 그룹은 선택하지 않는다
				_play.IsShowL0 = true;
			}

			if (_play.IsShowL0) {
				_play.DrawL0();
			}
		} else {
			GUI.Box(new Rect(10, _LBL_Y, 100, 20), "Play", SkinCustom.customStyles[4]);
		}

		_LBL_Y += 25;
		// Results need a saved stage: the stage number is copied into the query before the request
		// starts.
		if (0 != _MODEL.CurrentStage.PuzzleStageNo) {
			if (GUI.Button(new Rect(10, _LBL_Y, 100, 20), "Result") && !_result.IsActivated()) {
				this.HideAllDialog();
				_MODEL.Message = "퍼즐 결과 목록을 요청합니다.";
				_result.Results.PuzzleStageNo = PuzzleModel.Singleton.CurrentStage.PuzzleStageNo;
				StartCoroutine(_result.Results.QueryToServer("LoadPuzzleResultList"));
				_result.SelectedL0 = -1;   // 그룹은 선택하지 않는다
				_result.IsShowL0 = true;
			}

			if (_result.IsShowL0) {
				_result.DrawL0();
			}
		} else {
			GUI.Box(new Rect(10, _LBL_Y, 100, 20), "Result", SkinCustom.customStyles[4]);
		}

		_LBL_Y += 25;
		// Rename needs a server stage with a positive number; the dialog is prefilled with the
		// current title.
		if (!_MODEL.CurrentGroupTitle.Equals("HARDDISK") && 0 < _MODEL.CurrentStage.PuzzleStageNo) {
			if (GUI.Button(new Rect(10, _LBL_Y, 100, 20), "Rename") && !_load.IsActivated()) {
				this.HideAllDialog();
				_MODEL.Message = "스테이지를 새이름으로 저장합니다.";
				_rename.IsShowL0 = true;
				_rename.Title = _MODEL.CurrentStage.Title;
			}

			if (_rename.IsShowL0) {
				_rename.DrawL0();
			}
		} else {
			GUI.Box(new Rect(10, _LBL_Y, 100, 20), "Rename", SkinCustom.customStyles[4]);
		}

		_LBL_Y += 22;
		GUI.Label(new Rect(10, _LBL_Y, 100, 20), "Work Area");
		_LBL_Y += 19;
		// While the WorkArea field is focused and its text differs from the stage's, each change
		// pushes an undo entry and assigns the string. If that assignment throws, the entry is
		// cancelled and the message logged, so malformed text leaves the stage unchanged.
		if (_CONTROL_NAME == "WorkArea" && !_MODEL.CurrentStage.StringOfWorkArea.Equals(_strWorkArea)) {
			try {
				_MODEL.PushUndo();
				_MODEL.CurrentStage.StringOfWorkArea = _strWorkArea;
			} catch (Exception _EX) {
				_MODEL.CancelPushUndo();
				Debug.Log(_EX.Message);
			}
		} else {
			_strWorkArea = _MODEL.CurrentStage.StringOfWorkArea;
		}
		// The name must be set just before the field, because that name is what
		// GUI.GetNameOfFocusedControl reports on the next frame.
		GUI.SetNextControlName("WorkArea");
		_strWorkArea = GUI.TextField(new Rect(10, _LBL_Y, 80, 20), _strWorkArea, 50);
		// The "c" button replaces the work area with the one the model computes.
		if (GUI.Button(new Rect(91, _LBL_Y, 19, 20), "c")) {
			_MODEL.PushUndo();
			_MODEL.CurrentStage.WorkArea = _MODEL.CalcWorkArea();
		}

		_LBL_Y += 33;
		if (GUI.Button(new Rect(10, _LBL_Y, 100, 20), "Setup Light") && !_lighting.IsActivated()) {
			this.HideAllDialog();
			_MODEL.Message = "스테이지의 광원을 조절합니다.";
			_lighting.IsShowL0 = true;
		}

		if (_lighting.IsShowL0) {
			_lighting.DrawL0();
		}

		_LBL_Y += 27;
		GUI.Label(new Rect(10, _LBL_Y, 100, 20), "Background");
		_LBL_Y += 19;
		// The button shows the current background name and opens the background screen.
		if (GUI.Button(new Rect(10, _LBL_Y, 100, 20), _MODEL.CurrentStage.Background)) {
			_showMenuIndex = 3;
		}

		_LBL_Y += 22;
		GUI.Label(new Rect(10, _LBL_Y, 100, 20), "Select Object");
		_LBL_Y += 19;

		// The caption image of the current prefab doubles as the button that opens the parts
		// palette.
		var _SELECTED_PARTS_IMAGE = Resources.Load("Captions/" + PuzzleManagerCaptions.GetCaptionName(_lastUsedPrefabName)) as Texture;
		if (GUI.Button(new Rect(10, _LBL_Y, 100, 85), _SELECTED_PARTS_IMAGE)) {
			_showMenuIndex = 1;
		}

		_LBL_Y += 92;

		// Position and rotation are written back only for the object loaded last frame, when it is
		// unlocked and one of its three fields is focused. Rotation is reduced with %, which keeps
		// the sign: 370 becomes 10 and -30 stays -30. A parse error is caught before PushUndo, so
		// no undo entry is left behind.
		var _SELOBJ = _MODEL.GetSelectedObject();
		Part _SELOBJ_PART = null;
		if (_SELOBJ) {
			_SELOBJ_PART = _SELOBJ.GetComponent<Part>();
			// 잠김, 움직임을 감지하지 않음 and 변경되었나 체크
			if (_SELOBJ == _selObject && !_SELOBJ_PART.IsLocked && (_CONTROL_NAME == "Rotation" || _CONTROL_NAME == "Position.x" || _CONTROL_NAME == "Position.y")) {
				try {
					var _POSITION = new Vector2(Convert.ToSingle(this._strX), Convert.ToSingle(this._strY));
					var _ROTATION = Convert.ToSingle(this._strR) % 360;
					if (_ROTATION != _SELOBJ_PART.Rotation || !_POSITION.Equals(_SELOBJ_PART.Position2D)) {
						_MODEL.PushUndo();
						_SELOBJ_PART.Position2D = _POSITION;
						_SELOBJ_PART.Rotation = _ROTATION;

						_MODEL.CalcRelationShipOfGears();
					}
				} catch (Exception _EX) {
					Debug.Log(_EX.Message);
				}
			} else {
				// Otherwise the buffers are reloaded, and the part takes the values parsed back
				// from that text, which also brings rotation into the range -360..360.
				this._strX = Convert.ToString(_SELOBJ_PART.Position2D.x);
				this._strY = Convert.ToString(_SELOBJ_PART.Position2D.y);
				this._strR = Convert.ToString(_SELOBJ_PART.Rotation);

				_SELOBJ_PART.Position2D = new Vector2(Convert.ToSingle(this._strX), Convert.ToSingle(this._strY));
				_SELOBJ_PART.Rotation = Convert.ToSingle(this._strR) % 360;
			}
		} else {
			// With nothing selected the fields are cleared.
			this._strX = string.Empty;
			this._strY = string.Empty;
			this._strR = string.Empty;
		}
		// Updated after the comparison above, so the next frame compares against this frame's
		// object.
		_selObject = _SELOBJ;
		GUI.Label(new Rect(10, _LBL_Y, 100, 20), "Position-X");
		_LBL_Y += 19;
		GUI.SetNextControlName("Position.x");
		this._strX = GUI.TextField(new Rect(10, _LBL_Y, 100, 20), this._strX, 25);
		_LBL_Y += 22;
		GUI.Label(new Rect(10, _LBL_Y, 80, 20), "Position-Y");
		_LBL_Y += 19;
		GUI.SetNextControlName("Position.y");
		this._strY = GUI.TextField(new Rect(10, _LBL_Y, 100, 20), this._strY, 25);
		_LBL_Y += 22;
		GUI.Label(new Rect(10, _LBL_Y, 80, 20), "Rotation");
		_LBL_Y += 19;
		GUI.SetNextControlName("Rotation");
		this._strR = GUI.TextField(new Rect(10, _LBL_Y, 100, 20), this._strR, 25);
		_LBL_Y += 22;
		GUI.Label(new Rect(10, _LBL_Y, 100, 20), "Scale");
		_LBL_Y += 19;
		// Scale is editable only for Base parts, and regardless of the lock.
		if (_selObject) {
			var _SELOBJ_BASE = _selObject.GetComponent<Part>();
			if (_SELOBJ_BASE && (_SELOBJ_BASE is Base)) {
				var _BASE = _SELOBJ_BASE as Base;
				// 변경되었나 체크 (잠김 여부와 상관없이 진행)
				if (_CONTROL_NAME == "Scale") {
					var _SCALE = _BASE.Scale;
					try {
						if (Convert.ToSingle(this._strScale) != _SCALE) {
							_MODEL.PushUndo();
							_BASE.Scale = Convert.ToSingle(this._strScale);
						}
					} catch (Exception _EX) {
						_MODEL.CancelPushUndo();
						Debug.Log(_EX.Message);
					}
				} else {
					this._strScale = Convert.ToString(_BASE.Scale);
					_BASE.Scale = Convert.ToSingle(this._strScale);
				}
			} else {
				this._strScale = string.Empty;
			}
		} else {
			this._strScale = string.Empty;
		}
		GUI.SetNextControlName("Scale");
		this._strScale = GUI.TextField(new Rect(10, _LBL_Y, 100, 20), this._strScale, 25);
		_LBL_Y += 22;
		GUI.Label(new Rect(10, _LBL_Y, 100, 20), "Depth");
		_LBL_Y += 15;
		// A toggle returns true whenever it is drawn checked, so the extra inequality lets only a
		// newly checked depth call SetDepth.
		if (GUI.Toggle(new Rect(10, _LBL_Y, 30, 20), 0 == _MODEL.CurrentDepth, "0") && 0 != _MODEL.CurrentDepth) {
			this.SetDepth(0);
		}
		if (GUI.Toggle(new Rect(49, _LBL_Y, 30, 20), 1 == _MODEL.CurrentDepth, "1") && 1 != _MODEL.CurrentDepth) {
			this.SetDepth(1);
		}
		if (GUI.Toggle(new Rect(83, _LBL_Y, 30, 20), 2 == _MODEL.CurrentDepth, "2") && 2 != _MODEL.CurrentDepth) {
			this.SetDepth(2);
		}
		_LBL_Y += 20;
		if (GUI.Toggle(new Rect(10, _LBL_Y, 30, 20), 3 == _MODEL.CurrentDepth, "3") && 3 != _MODEL.CurrentDepth) {
			this.SetDepth(3);
		}
		if (GUI.Toggle(new Rect(49, _LBL_Y, 30, 20), 4 == _MODEL.CurrentDepth, "4") && 4 != _MODEL.CurrentDepth) {
			this.SetDepth(4);
		}
		if (GUI.Toggle(new Rect(83, _LBL_Y, 30, 20), 5 == _MODEL.CurrentDepth, "5") && 5 != _MODEL.CurrentDepth) {
			this.SetDepth(5);
		}

		_LBL_Y += 21;
		// The label between Down and Up shows the depth of a single selected part, or "M" when
		// several are selected.
		if (0 < _countOfSelectedObject) {
			if (GUI.Button(new Rect(10, _LBL_Y, 42, 20), "Down")) {
				_MODEL.PushUndo();
				_MODEL.OffsetDepthOfSelectedObjects(-1);
				_MODEL.CalcRelationShipOfGears();
			}

			if (_countOfSelectedObject == 1 && _selObject) {
				_SELOBJ_PART = _selObject.GetComponent<Part>();
				GUI.Label(new Rect(53, _LBL_Y, 14, 20), Convert.ToString(_SELOBJ_PART.Depth), SkinCustom.customStyles[1]);
			} else {
				GUI.Label(new Rect(53, _LBL_Y, 14, 20), "M", SkinCustom.customStyles[1]);
			}
			
			if (GUI.Button(new Rect(68, _LBL_Y, 42, 20), "Up")) {
				_MODEL.PushUndo();

				_MODEL.OffsetDepthOfSelectedObjects(+1);
				_MODEL.CalcRelationShipOfGears();
			}
		} else {
			GUI.Box(new Rect(10, _LBL_Y, 42, 20), "Down", SkinCustom.customStyles[4]);
			GUI.Label(new Rect(53, _LBL_Y, 14, 20), "-", SkinCustom.customStyles[4]);
			GUI.Box(new Rect(68, _LBL_Y, 42, 20), "Up", SkinCustom.customStyles[4]);
		}

		_LBL_Y += 20;
		_LBL_Y += 5;

		// Each option writes the model and saves the editor settings only when its toggle changes.
		bool _USE_GRID_T = GUI.Toggle(new Rect(10, _LBL_Y, 50, 20), _MODEL.UseGrid, "Grid");
		if (_USE_GRID_T != _MODEL.UseGrid) {
			_MODEL.UseGrid = _USE_GRID_T;
			_MODEL.SaveToFile();
		}
		_LBL_Y += 20;
		bool _IS_SHOW_MESSAGE = GUI.Toggle(new Rect(10, _LBL_Y, 100, 20), _MODEL.IsShowMessage, "Message");
		if (_IS_SHOW_MESSAGE != _MODEL.IsShowMessage) {
			_MODEL.IsShowMessage = _IS_SHOW_MESSAGE;
			_MODEL.SaveToFile();
		}
		_LBL_Y += 20;
		bool _SHOW_RELATIONSHIP = GUI.Toggle(new Rect(10, _LBL_Y, 100, 20), _MODEL.IsShowRelationship, "Relationship");
		if (_SHOW_RELATIONSHIP != _MODEL.IsShowRelationship) {
			_MODEL.IsShowRelationship = _SHOW_RELATIONSHIP;
			_MODEL.SaveToFile();
		}
		_LBL_Y += 20;
		bool _SHOW_INFO_MARK = GUI.Toggle(new Rect(10, _LBL_Y, 100, 20), _MODEL.IsShowInfoMark, "Info. Mark");
		if (_SHOW_INFO_MARK != _MODEL.IsShowInfoMark) {
			_MODEL.IsShowInfoMark = _SHOW_INFO_MARK;
			_MODEL.SaveToFile();
		}
		_LBL_Y += 20;
		bool _SHOW_SHADOW = GUI.Toggle(new Rect(10, _LBL_Y, 100, 20), _MODEL.ShowShadow, "Shadow");
		if (_SHOW_SHADOW != _MODEL.ShowShadow) {
			_MODEL.ShowShadow = _SHOW_SHADOW;
			_MODEL.SaveToFile();
		}
		_LBL_Y += 20;
		// "Mobile Mat." checked means MaterialIndex 0, unchecked means 1.
		bool _USE_MOBILE_MAT = GUI.Toggle(new Rect(10, _LBL_Y, 100, 20), _MODEL.MaterialIndex == 0, "Mobile Mat.");
		if (_USE_MOBILE_MAT != (_MODEL.MaterialIndex == 0)) {
			_MODEL.MaterialIndex = _USE_MOBILE_MAT ? 0 : 1;
			_MODEL.SaveToFile();
		}
		_LBL_Y += 20;
		bool _IN_GRID = GUI.Toggle(new Rect(10, _LBL_Y, 100, 20), _MODEL.InGrid, "In Grid");
		if (_IN_GRID != _MODEL.InGrid) {
			_MODEL.InGrid = _IN_GRID;
			_MODEL.SaveToFile();
		}
		_LBL_Y += 20;
		// Auto Select changes the model but is not saved with the other options.
		bool _IS_AUTO_SELECT = GUI.Toggle(new Rect(10, _LBL_Y, 100, 20), _MODEL.IsAutoSelectPrefab, "Auto Select");
		if (_IS_AUTO_SELECT != _MODEL.IsAutoSelectPrefab) {
			_MODEL.IsAutoSelectPrefab = _IS_AUTO_SELECT;
		}
		_LBL_Y += 20;
		bool _SHOW_LIGHTS = GUI.Toggle(new Rect(10, _LBL_Y, 100, 20), _isLightMove, "Act. Lights");
		if (_SHOW_LIGHTS != _isLightMove) {
			_isLightMove = _SHOW_LIGHTS;
			_MODEL.SetLightMovement(_isLightMove);
		}
		_LBL_Y += 20;

		// 에디터상에서만, 서버 싱크컷 퍼즐을 하드디스크에 싱크할건지 체크
		if (Application.isEditor) {
			bool _IS_SYNC_HD_T = GUI.Toggle(new Rect(10, _LBL_Y, 100, 20), _MODEL.IsSyncToHD, "Sync. to HD");
			if (_IS_SYNC_HD_T != _MODEL.IsSyncToHD) {
				_MODEL.IsSyncToHD = _IS_SYNC_HD_T;
				_MODEL.SaveToFile();
			}
			_LBL_Y += 20;
		}

		_LBL_Y += 2;
		// A filler box is drawn only when at least 45 pixels remain above Screen.height - 27,
		// where the Exit button sits.
		int _SCREEN_HEIGHT = Screen.height - 27;

		if (_LBL_Y + 45 < _SCREEN_HEIGHT) {
			GUI.Box(new Rect(10, _LBL_Y, 100, _SCREEN_HEIGHT - _LBL_Y - 6), string.Empty, SkinCustom.customStyles[4]);
			_LBL_Y += 5;
		}

		// Exit is drawn only if the tool list has not reached its row. It saves editor state,
		// clears the stored password, UniqID and login flag, resets the model, destroys this
		// component and loads the login scene.
		if (_LBL_Y < _SCREEN_HEIGHT && GUI.Button(new Rect(10, _SCREEN_HEIGHT, 100, 20), "Exit")) {
			// 에디터의 상태를 보관
			_MODEL.SaveToFile();

			// 로그아웃
			_MODEL.User.Password = string.Empty;   // 로그아웃시 비밀번호는 지운다
			_MODEL.User.UniqID = string.Empty; // 로그아웃시 UniqID도 지운다
			_MODEL.User.IsLogined = false;

			_MODEL.ClearMessage();
			_MODEL.New();

			DestroyObject(this);
			Application.LoadLevel("PuzzleLogin");
		}

		GUILayout.EndArea();
	}

	private string _ColorToString(Color c)
	{
		// Produces "r,g,b" with 0..255 integers. Convert.ToInt32 rounds to even on halves, so (1,
		// 0.5, 0) becomes "255,128,0".
		return Convert.ToInt32(c.r * 255) + "," + Convert.ToInt32(c.g * 255) + "," + Convert.ToInt32(c.b * 255);
	}

	private Color _StringToColor(string str)
	{
		// Inverse of _ColorToString with alpha 1: "255,128,0" becomes about (1, 0.502, 0, 1).
		// Fewer than three parts throws, extra parts are ignored, and a non-number makes Convert
		// throw.
		Color _RET = new Color();

		var _SPLIT = str.Split(',');
		if (3 <= _SPLIT.Length) {
			_RET.r = Convert.ToSingle(_SPLIT[0]) / 255f;
			_RET.g = Convert.ToSingle(_SPLIT[1]) / 255f;
			_RET.b = Convert.ToSingle(_SPLIT[2]) / 255f;
			_RET.a = 1.0f;
		} else {
			throw new Exception("칼라값으로 변환할 수 없습니다.");
		}

		return _RET;
	}

	private void DrawRightTool()
	{
		// Draws the right column at Screen.width - 110 with the same row stepping and focus-driven
		// text fields as the left column; sections for springs, pivots, beat gears, lamps, jewelry
		// and jumpers appear only for a matching selected object.
		PuzzleModel _MODEL = PuzzleModel.Singleton;

		ComboBox.IsFocusBlock = false;
		GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
		GUI.contentColor = new Color(0.6f, 0.6f, 0.6f);

		var _CONTROL_NAME = GUI.GetNameOfFocusedControl();

		var _LBL_X = Screen.width - 110f;
		var _LBL_Y = 7;
		if (_MODEL.CanUndo()) {
			if (GUI.Button(new Rect(_LBL_X, _LBL_Y, 100, 20), "Undo")) {
				// Focus is cleared before undo, so a focused field reloads from the restored model
				// on the next frame instead of writing its old text back.
				GUI.SetNextControlName(string.Empty);
				GUI.FocusControl(string.Empty);

				_MODEL.Undo();
				SetRefereesFromModelObjects();
				this.CalcCountsOfObjects();
			}
		} else {
			GUI.Box(new Rect(_LBL_X, _LBL_Y, 100, 20), "Undo", SkinCustom.customStyles[4]);
		}

		_LBL_Y += 25;
		if (_MODEL.CanRedo()) {
			if (GUI.Button(new Rect(_LBL_X, _LBL_Y, 100, 20), "Redo")) {
				_MODEL.Redo();
				SetRefereesFromModelObjects();
				this.CalcCountsOfObjects();
			}
		} else {
			GUI.Box(new Rect(_LBL_X, _LBL_Y, 100, 20), "Redo", SkinCustom.customStyles[4]);
		}

		_LBL_Y += 25;
		_LBL_Y += 10;
		if (0 < this._countOfSelectedObject) {
			if (GUI.Button(new Rect(_LBL_X, _LBL_Y, 100, 20), "Delete")) {
				_MODEL.PushUndo();
				_MODEL.RemoveSelectedObjects();
				this.SetRefereesFromModelObjects();
				_MODEL.CalcRelationShipOfGears();
				this.CalcCountsOfObjects();
			}
		} else {
			GUI.Box(new Rect(_LBL_X, _LBL_Y, 100, 20), "Delete", SkinCustom.customStyles[4]);
		}

		_LBL_Y += 25;
		// Select All is offered only while at least one object is unselected.
		if (0 < _MODEL.GetCountOfObjects() && _countOfSelectedObject < _MODEL.GetCountOfObjects()) {
			if (GUI.Button(new Rect(_LBL_X, _LBL_Y, 100, 20), "Select All")) {
				_MODEL.SelectAllObjects();
			}
		} else {
			GUI.Box(new Rect(_LBL_X, _LBL_Y, 100, 20), "Select All", SkinCustom.customStyles[4]);
		}

		_LBL_Y += 25;
		_LBL_Y += 10;
		// The model returns how many objects it removed; zero cancels the undo entry and reports
		// that there was nothing to remove.
		if (GUI.Button(new Rect(_LBL_X, _LBL_Y, 100, 20), "Clear Obj.")) {
			_MODEL.PushUndo();
			int _CNT = _MODEL.ClearNonePivotedObjects();
			if (_CNT == 0) {
				_MODEL.CancelPushUndo();
				_MODEL.Message = "사용하지 않은 기어가 없습니다.";
			} else {
				this.SetRefereesFromModelObjects();
				_MODEL.CalcRelationShipOfGears();
				this.CalcCountsOfObjects();
				_MODEL.Message = "사용하지 않는 기어 " + _CNT + "개를 삭제했습니다.";
			}
		}

		_LBL_Y += 25;
		if (Application.isEditor) {
			if (GUI.Button(new Rect(_LBL_X, _LBL_Y, 100, 20), "Regen. Dialog")) {
				// Editor only: every .txt file in Assets/Dialogs is converted to byte files, then
				// the current stage's dialog text is reloaded.
				var _TEXT_FILES = System.IO.Directory.GetFiles(Path.Combine(Application.dataPath, "Dialogs"), "*.txt");
				DialogManager _MANAGER = new DialogManager();
				_MANAGER.SaveToBytesFiles(_TEXT_FILES);
				this.LoadDialogs();
			}
			if (GUI.Button(new Rect(_LBL_X - 105, _LBL_Y, 100, 20), "Gen. Resources") && !_generateResources.IsActivated()) {
				this.HideAllDialog();
				_generateResources.IsShowL0 = true;
			}
			_generateResources.DrawL0();
			_LBL_Y += 25;
		}

		GUI.Label(new Rect(_LBL_X, _LBL_Y, 80, 20), "Easy Level");
		_LBL_Y += 20;
		// Easy-level buttons set levels 0..3 on the selected gears and refresh the counts.
		if (0 < this._countOfSelectedObject) {
			if (GUI.Button(new Rect(_LBL_X, _LBL_Y, 23, 20), "0")) {
				_MODEL.PushUndo();
				_MODEL.SetEasyLevelOfSelectedGears(0);
				this.CalcCountsOfObjects();
			}
			if (GUI.Button(new Rect(_LBL_X + 27, _LBL_Y, 23, 20), "1")) {
				_MODEL.PushUndo();
				_MODEL.SetEasyLevelOfSelectedGears(1);
				this.CalcCountsOfObjects();
			}
			if (GUI.Button(new Rect(_LBL_X + 54, _LBL_Y, 23, 20), "2")) {
				_MODEL.PushUndo();
				_MODEL.SetEasyLevelOfSelectedGears(2);
				this.CalcCountsOfObjects();
			}
			if (GUI.Button(new Rect(_LBL_X + 81, _LBL_Y, 23, 20), "3")) {
				_MODEL.PushUndo();
				_MODEL.SetEasyLevelOfSelectedGears(3);
				this.CalcCountsOfObjects();
			}
		} else {
			GUI.Box(new Rect(_LBL_X, _LBL_Y, 23, 20), "0", SkinCustom.customStyles[4]);
			GUI.Box(new Rect(_LBL_X + 26, _LBL_Y, 23, 20), "1", SkinCustom.customStyles[4]);
			GUI.Box(new Rect(_LBL_X + 52, _LBL_Y, 23, 20), "2", SkinCustom.customStyles[4]);
			GUI.Box(new Rect(_LBL_X + 78, _LBL_Y, 23, 20), "3", SkinCustom.customStyles[4]);
		}

		_LBL_Y += 25;
		GUI.Label(new Rect(_LBL_X, _LBL_Y, 80, 20), "Lock");
		_LBL_Y += 20;
		if (0 < this._countOfSelectedObject) {
			if (GUI.Button(new Rect(_LBL_X, _LBL_Y, 48, 20), "Yes")) {
				_MODEL.PushUndo();
				_MODEL.SetLockOfSelectedGears(true);
			}
			if (GUI.Button(new Rect(_LBL_X + 52, _LBL_Y, 48, 20), "No")) {
				_MODEL.PushUndo();
				_MODEL.SetLockOfSelectedGears(false);
			}
		} else {
			GUI.Box(new Rect(_LBL_X, _LBL_Y, 48, 20), "Yes", SkinCustom.customStyles[4]);
			GUI.Box(new Rect(_LBL_X + 52, _LBL_Y, 48, 20), "No", SkinCustom.customStyles[4]);
		}

		_LBL_Y += 25;
		GUI.Label(new Rect(_LBL_X, _LBL_Y, 100, 20), "Level");
		_LBL_Y += 20;
		// Level, Serial No. and Time Limit change the stage directly, without an undo entry.
		if (_CONTROL_NAME == "Level") {
			try {
				var _CONVERTED = Convert.ToSingle(_strLevel);
				if (_CONVERTED != _MODEL.CurrentStage.Level) {
					_MODEL.CurrentStage.Level = _CONVERTED;
				}
			} catch (Exception _EX) {
				Debug.Log(_EX.Message);
			}
		} else {
			_strLevel = Convert.ToString(_MODEL.CurrentStage.Level);
			_MODEL.CurrentStage.Level = Convert.ToSingle(_strLevel);
		}
		GUI.SetNextControlName("Level");
		_strLevel = GUI.TextField(new Rect(_LBL_X, _LBL_Y, 100, 20), _strLevel, 25);

		_LBL_Y += 25;
		GUI.Label(new Rect(_LBL_X, _LBL_Y, 80, 20), "Serial No.");
		_LBL_Y += 20;
		// The serial number field has no control name; any change is copied to the stage in the
		// same frame.
		var _strSerial = GUI.TextField(new Rect(_LBL_X, _LBL_Y, 100, 20), _MODEL.CurrentStage.SerialNo, 25);
		if (_strSerial != _MODEL.CurrentStage.SerialNo) {
			_MODEL.CurrentStage.SerialNo = _strSerial;
		}

		_LBL_Y += 25;
		GUI.Label(new Rect(_LBL_X, _LBL_Y, 80, 20), "Time Limit");
		_LBL_Y += 20;
		if (_CONTROL_NAME == "TimeLimit") {
			try {
				var _CONVERTED = Convert.ToSingle(_strTimeLimit);
				if (_CONVERTED != _MODEL.CurrentStage.TimeLimit) {
					_MODEL.CurrentStage.TimeLimit = _CONVERTED;
				}
			} catch (Exception _EX) {
				Debug.Log(_EX.Message);
			}
		} else {
			_strTimeLimit = Convert.ToString(_MODEL.CurrentStage.TimeLimit);
			_MODEL.CurrentStage.TimeLimit = Convert.ToSingle(_strTimeLimit);
		}
		GUI.SetNextControlName("TimeLimit");
		_strTimeLimit = GUI.TextField(new Rect(_LBL_X, _LBL_Y, 100, 20), _strTimeLimit, 25);

		_LBL_Y += 25;
		GUI.Label(new Rect(_LBL_X, _LBL_Y, 80, 20), "Sibling");
		_LBL_Y += 20;

		// A sibling shift is collected from either button and applied once after both are drawn.
		var _SIBLING_SHIFT = 0;
		if (0 < this._countOfSelectedObject) {
			if (GUI.Button(new Rect(_LBL_X, _LBL_Y, 48, 20), "[")) {
				_SIBLING_SHIFT = -1;
			}

			if (GUI.Button(new Rect(_LBL_X + 52, _LBL_Y, 48, 20), "]")) {
				_SIBLING_SHIFT = 1;
			}
		} else {
			GUI.Box(new Rect(_LBL_X, _LBL_Y, 48, 20), "[", SkinCustom.customStyles[4]);
			GUI.Box(new Rect(_LBL_X + 52, _LBL_Y, 48, 20), "]", SkinCustom.customStyles[4]);
		}

		if (_SIBLING_SHIFT != 0 && 0 < this._countOfSelectedObject) {
			this.ShiftPart(_SIBLING_SHIFT);
		}

		_LBL_Y += 25;

		Spring _SELOBJ_SPRING = null;
		if (_selObject) {
			// 가변스프링
			if (_selObject.GetComponent<Spring>()) {
				_SELOBJ_SPRING = _selObject.GetComponent<Spring>();

				GUI.Label(new Rect(_LBL_X, _LBL_Y, 80, 20), "Spring");
				_LBL_Y += 20;
				// Spring activation and strength change without an undo entry.
				if (GUI.Button(new Rect(_LBL_X, _LBL_Y, 100, 20), (_SELOBJ_SPRING.IsActivated) ? "Inactivation" : "Activation")) {
					_SELOBJ_SPRING.IsActivated = !_SELOBJ_SPRING.IsActivated;
				}

				_LBL_Y += 20;
				GUI.Label(new Rect(_LBL_X, _LBL_Y, 100, 20), "Spring Str.");
				_LBL_Y += 20;

				if (_CONTROL_NAME == "Strength") {
					try {
						var _CONVERTED = Convert.ToSingle(_strStrength);
						if (_SELOBJ_SPRING.SpringStrength != _CONVERTED) {
							_SELOBJ_SPRING.SpringStrength = _CONVERTED;
						}
					} catch (Exception _EX) {
						Debug.Log(_EX.Message);
					}
				} else {
					_strStrength = Convert.ToString(_SELOBJ_SPRING.SpringStrength);
					_SELOBJ_SPRING.SpringStrength = Convert.ToSingle(_strStrength);
				}
				GUI.SetNextControlName("Strength");
				_strStrength = GUI.TextField(new Rect(_LBL_X, _LBL_Y, 100, 20), _strStrength, 25);

				_LBL_Y += 25;
			}
		}

		GUI.Label(new Rect(_LBL_X, _LBL_Y, 80, 20), "Camera");
		_LBL_Y += 20;
		// Stores the current camera box position, zoom and angle as the stage's start view; Awake
		// restores these values the next time the editor opens.
		if (GUI.Button(new Rect(_LBL_X, _LBL_Y, 100, 20), "Set Init. Pos.")) {
			_MODEL.PushUndo();

			_MODEL.CurrentStage.InitCameraPosition = _cameraBox.transform.localPosition;
			_MODEL.CurrentStage.InitZoomRatio = this.GetZoomRatio();
			_MODEL.CurrentStage.CameraAngle = _cameraBoxMoveAngle;

			_MODEL.Message = "현재 카메라 위치를 퍼즐 실행시 초기 위치로 지정합니다.";
		}

		_LBL_Y += 25;
		GUI.Label(new Rect(_LBL_X, _LBL_Y, 100, 20), "Show Depth");
		_LBL_Y += 15;
		// The mask is rebuilt from the six toggles every frame and applied only when it differs
		// from the model's.
		uint _SHOW_DEPTH = 0;
		if (GUI.Toggle(new Rect(_LBL_X, _LBL_Y, 30, 20), 0 != (_MODEL.ShowDepth & _MODEL.ShowDepth0), "0")) {
			_SHOW_DEPTH |= _MODEL.ShowDepth0;
		}
		if (GUI.Toggle(new Rect(_LBL_X + 39, _LBL_Y, 30, 20), 0 != (_MODEL.ShowDepth & _MODEL.ShowDepth1), "1")) {
			_SHOW_DEPTH |= _MODEL.ShowDepth1;
		}
		if (GUI.Toggle(new Rect(_LBL_X + 73, _LBL_Y, 30, 20), 0 != (_MODEL.ShowDepth & _MODEL.ShowDepth2), "2")) {
			_SHOW_DEPTH |= _MODEL.ShowDepth2;
		}
		_LBL_Y += 20;
		if (GUI.Toggle(new Rect(_LBL_X, _LBL_Y, 30, 20), 0 != (_MODEL.ShowDepth & _MODEL.ShowDepth3), "3")) {
			_SHOW_DEPTH |= _MODEL.ShowDepth3;
		}
		if (GUI.Toggle(new Rect(_LBL_X + 39, _LBL_Y, 30, 20), 0 != (_MODEL.ShowDepth & _MODEL.ShowDepth4), "4")) {
			_SHOW_DEPTH |= _MODEL.ShowDepth4;
		}
		if (GUI.Toggle(new Rect(_LBL_X + 73, _LBL_Y, 30, 20), 0 != (_MODEL.ShowDepth & _MODEL.ShowDepth5), "5")) {
			_SHOW_DEPTH |= _MODEL.ShowDepth5;
		}
		if (_SHOW_DEPTH != _MODEL.ShowDepth) {
			_MODEL.ShowDepth = _SHOW_DEPTH;
			_MODEL.ApplyShowDepth(_MODEL.ShowDepth);
		}
		_LBL_Y += 25;

		GUI.Label(new Rect(_LBL_X, _LBL_Y, 100, 20), "OffsetZ");
		_LBL_Y += 20;
		if (_selObject) {
			Part _PART = _selObject ? _selObject.GetComponent<Part>() : null;
			// OffsetZ is editable for decorations, fences, bases and lamps; a locked part or an
			// unfocused field reloads the buffer instead.
			if (_PART is Decoration || _PART is Fence || _PART is Base || _PART is Lamp) {
				try {
					if (!_PART.IsLocked && _CONTROL_NAME == "OffsetZ" && _PART.OffsetZ != Convert.ToSingle(_strOffsetZ)) {
						_PART.OffsetZ = Convert.ToSingle(_strOffsetZ);
					} else {
						_strOffsetZ = Convert.ToString(_PART.OffsetZ);
						_PART.OffsetZ = Convert.ToSingle(_strOffsetZ);
					}
				} catch (Exception _EX) {
					Debug.Log(_EX.Message);
				}
			}
		} else {
			_strOffsetZ = string.Empty;
		}
		GUI.SetNextControlName("OffsetZ");
		_strOffsetZ = GUI.TextField(new Rect(_LBL_X, _LBL_Y, 100, 20), _strOffsetZ, 25);
		_LBL_Y += 25;

		// Pivot slots are listed from the top slot down. For each entry whose Slots value is true,
		// four toggles build a bit mask from the Huge, Large, Medium and Small flags, and the mask
		// is stored with an undo entry when it differs.
		Pivot _SELOBJ_PIVOT = _selObject ? _selObject.GetComponent<Pivot>() : null;
		if (_SELOBJ_PIVOT && _SELOBJ_PIVOT.IsInsertable) {
			GUI.Label(new Rect(_LBL_X, _LBL_Y, 100, 20), "Pivot");
			_LBL_Y += 16;

			for (int _PLUG_COUNTER = _SELOBJ_PIVOT.Size - 1; 0 <= _PLUG_COUNTER; _PLUG_COUNTER--) {
				if (_SELOBJ_PIVOT.Slots[_PLUG_COUNTER]) {
					uint _ACCESS_GEAR_PART = 0;
					if (GUI.Toggle(new Rect(_LBL_X - 1, _LBL_Y, 25, 20), 0 != (_SELOBJ_PIVOT.AccessGearPart[_PLUG_COUNTER] & PivotAccessGearPart.Huge), "H")) {
						_ACCESS_GEAR_PART |= PivotAccessGearPart.Huge;
					}

					if (GUI.Toggle(new Rect(_LBL_X + 24, _LBL_Y, 25, 20), 0 != (_SELOBJ_PIVOT.AccessGearPart[_PLUG_COUNTER] & PivotAccessGearPart.Large), "L")) {
						_ACCESS_GEAR_PART |= PivotAccessGearPart.Large;
					}

					if (GUI.Toggle(new Rect(_LBL_X + 49, _LBL_Y, 25, 20), 0 != (_SELOBJ_PIVOT.AccessGearPart[_PLUG_COUNTER] & PivotAccessGearPart.Medium), "M")) {
						_ACCESS_GEAR_PART |= PivotAccessGearPart.Medium;
					}

					if (GUI.Toggle(new Rect(_LBL_X + 77, _LBL_Y, 25, 20), 0 != (_SELOBJ_PIVOT.AccessGearPart[_PLUG_COUNTER] & PivotAccessGearPart.Small), "S")) {
						_ACCESS_GEAR_PART |= PivotAccessGearPart.Small;
					}

					if (_ACCESS_GEAR_PART != _SELOBJ_PIVOT.AccessGearPart[_PLUG_COUNTER]) {
						_MODEL.PushUndo();
						_SELOBJ_PIVOT.AccessGearPart[_PLUG_COUNTER] = _ACCESS_GEAR_PART;
					}

					_LBL_Y += 20;
				} else {
					GUI.Label(new Rect(_LBL_X, _LBL_Y, 100, 20), "<no space>");
					_LBL_Y += 20;
				}
			}
		}

		// 목적지 기어
		if (_SELOBJ_PIVOT && _SELOBJ_PIVOT is DestinationPivot) {
			DestinationPivot _DEST_PIVOT = _SELOBJ_PIVOT as DestinationPivot;

			GUI.Label(new Rect(_LBL_X, _LBL_Y, 100, 20), "Dest. Angle");
			_LBL_Y += 20;
			if (_CONTROL_NAME == "DestinationAngle") {
				try {
					var _CONVERTED = Convert.ToSingle(_strDestinationAngle);
					if (_CONVERTED != _DEST_PIVOT.CompleteMaxAngle) {
						_DEST_PIVOT.CompleteMaxAngle = _CONVERTED;
					}
				} catch (Exception _EX) {
					Debug.Log(_EX.Message);
				}
			} else {
				_strDestinationAngle = Convert.ToString(_DEST_PIVOT.CompleteMaxAngle);
				_DEST_PIVOT.CompleteMaxAngle = Convert.ToSingle(_strDestinationAngle);
			}
			GUI.SetNextControlName("DestinationAngle");
			_strDestinationAngle = GUI.TextField(new Rect(_LBL_X, _LBL_Y, 100, 20), _strDestinationAngle, 25);
			_LBL_Y += 20;
		}
		_LBL_Y += 5;

		// 방향표시판 정반각 각도
		Arrow _SELOBJ_ARROW = _selObject ? _selObject.GetComponent<Arrow>() : null;
		if (_SELOBJ_ARROW) {
			GUI.Label(new Rect(_LBL_X, _LBL_Y, 100, 20), "Arrow Angle");
			_LBL_Y += 20;

			if (_CONTROL_NAME == "ArrowAngle") {
				try {
					var _CONVERTED = Convert.ToSingle(_strArrowAngle);
					if (_CONVERTED != _SELOBJ_ARROW.CompleteMaxAngle) {
						_SELOBJ_ARROW.CompleteMaxAngle = _CONVERTED;
					}
				} catch (Exception _EX) {
					Debug.Log(_EX.Message);
				}
			} else {
				_strArrowAngle = Convert.ToString(_SELOBJ_ARROW.CompleteMaxAngle);
				_SELOBJ_ARROW.CompleteMaxAngle = Convert.ToSingle(_strArrowAngle);
			}
			GUI.SetNextControlName("ArrowAngle");
			_strArrowAngle = GUI.TextField(new Rect(_LBL_X, _LBL_Y, 100, 20), _strArrowAngle, 25);

			_LBL_Y += 25;
		}

		GUI.Label(new Rect(_LBL_X, _LBL_Y, 100, 20), "Beat Cycle");
		_LBL_Y += 20;
		// Changing the beat cycle also sets _beatOffset to the current time.
		if (_CONTROL_NAME == "BeatCycle") {
			try {
				var _CONVERTED = Convert.ToSingle(_strBeatCycle);
				if (_CONVERTED != BeatCycle) {
					BeatCycle = _CONVERTED;
					_beatOffset = Time.time;
				}
			} catch (Exception _EX) {
				Debug.Log(_EX.Message);
			}
		} else {
			_strBeatCycle = Convert.ToString(BeatCycle);
			BeatCycle = Convert.ToSingle(_strBeatCycle);
		}
		GUI.SetNextControlName("BeatCycle");
		_strBeatCycle = GUI.TextField(new Rect(_LBL_X, _LBL_Y, 100, 20), _strBeatCycle, 25);
		_LBL_Y += 25;

		GUI.Label(new Rect(_LBL_X, _LBL_Y, 100, 20), "Snap & Grid");
		_LBL_Y += 20;
		// Only positive values are accepted, because grid drawing steps by this value and snapping
		// divides by it.
		if (_CONTROL_NAME == "SnapAndGrid") {
			try {
				var _CONVERTED = Convert.ToSingle(_strSnapAndGrid);
				if (0 < _CONVERTED && _CONVERTED != _MODEL.CurrentStage.GridAndSnap) {
					_MODEL.CurrentStage.GridAndSnap = _CONVERTED;
				}
			} catch (Exception _EX) {
				Debug.Log(_EX.Message);
			}
		} else {
			_strSnapAndGrid = Convert.ToString(_MODEL.CurrentStage.GridAndSnap);
			_MODEL.CurrentStage.GridAndSnap = Convert.ToSingle(_strSnapAndGrid);
		}
		GUI.SetNextControlName("SnapAndGrid");
		_strSnapAndGrid = GUI.TextField(new Rect(_LBL_X, _LBL_Y, 100, 20), _strSnapAndGrid, 25);
		_LBL_Y += 25;

		BeatGear _BEAT_GEAR = _selObject ? _selObject.GetComponent<BeatGear>() : null;
		if (_BEAT_GEAR) {
			GUI.Label(new Rect(_LBL_X, _LBL_Y, 100, 20), "Beat Audio");
			_LBL_Y += 20;

			if (_CONTROL_NAME == "AudioName") {
				if (_BEAT_GEAR.AudioName != _strAudioName) {
					_BEAT_GEAR.AudioName = _strAudioName;
				}
			} else {
				_strAudioName = _BEAT_GEAR.AudioName;
			}
			GUI.SetNextControlName("AudioName");
			_strAudioName = GUI.TextField(new Rect(_LBL_X, _LBL_Y, 100, 20), _strAudioName, 25);
			_LBL_Y += 20;

			GUI.Label(new Rect(_LBL_X, _LBL_Y, 100, 20), "Beat Type");
			_LBL_Y += 20;
			// Each click advances the beat kind: VerticalScale → HorizontalScale → WholeScale →
			// Bounce → VerticalScale.
			if (GUI.Button(new Rect(_LBL_X, _LBL_Y, 100, 20), _BEAT_GEAR.GetNameOfBeatKind())) {
				switch (_BEAT_GEAR.Kind) {
					case BeatKind.VerticalScale:
						_BEAT_GEAR.Kind = BeatKind.HorizontalScale;
						break;
					case BeatKind.HorizontalScale:
						_BEAT_GEAR.Kind = BeatKind.WholeScale;
						break;
					case BeatKind.WholeScale:
						_BEAT_GEAR.Kind = BeatKind.Bounce;
						break;
					case BeatKind.Bounce:
						_BEAT_GEAR.Kind = BeatKind.VerticalScale;
						break;
				}
			}
			_LBL_Y += 20;

			GUI.Label(new Rect(_LBL_X, _LBL_Y, 100, 20), "Scale,Elasticity");
			_LBL_Y += 20;
			// The field holds "scale-elasticity" split on '-'; exactly two parts are required, so
			// "1.2-0.5" is applied while "-1-2" splits into three parts and is ignored.
			if (_CONTROL_NAME == "BeatScaleAndElasticity") {
				try {
					var _SPLITED = _strBeatScaleAndElasticity.Split(new char[] { '-' });
					if (_SPLITED.Length == 2) {
						var _CONVERTED0 = Convert.ToSingle(_SPLITED[0]);
						var _CONVERTED1 = Convert.ToSingle(_SPLITED[1]);
						_BEAT_GEAR.BeatScale = _CONVERTED0;
						_BEAT_GEAR.Elasticity = _CONVERTED1;
					}
				} catch (Exception _EX) {
					Debug.Log(_EX.Message);
				}
			} else {
				_strBeatScaleAndElasticity = Convert.ToString(_BEAT_GEAR.BeatScale) + "-" + Convert.ToString(_BEAT_GEAR.Elasticity);
			}
			GUI.SetNextControlName("BeatScaleAndElasticity");
			_strBeatScaleAndElasticity = GUI.TextField(new Rect(_LBL_X, _LBL_Y, 100, 20), _strBeatScaleAndElasticity, 25);
			_LBL_Y += 20;

			GUI.Label(new Rect(_LBL_X, _LBL_Y, 100, 20), "Beats");
			_LBL_Y += 20;

			// Each beat field is "offset-cycle-volume": "0.5-2-1" sets offset 0.5, cycle 2 and
			// volume 1 for that beat; any other number of parts is ignored.
			for (int i = 0; i < 4; i++) {
				if (_CONTROL_NAME == "Beats" + i) {
					try {
						var _SPLITED = _strBeats[i].Split(new char[] { '-' });
						if (_SPLITED.Length == 3) {
							var _CONVERTED = new float[3];
							for (int j = 0; j < 3; j++) {
								_CONVERTED[j] = Convert.ToSingle(_SPLITED[j]);
							}

							_BEAT_GEAR.SetOffset(i, _CONVERTED[0]);
							_BEAT_GEAR.SetCycle(i, _CONVERTED[1]);
							_BEAT_GEAR.SetVolume(i, _CONVERTED[2]);
						}
					} catch (Exception _EX) {
						Debug.Log(_EX.Message);
					}
				} else {
					_strBeats[i] = _BEAT_GEAR.GetOffset(i) + "-" + _BEAT_GEAR.GetCycle(i) + "-" + _BEAT_GEAR.GetVolume(i);
				}

				GUI.SetNextControlName("Beats" + i);
				_strBeats[i] = GUI.TextField(new Rect(_LBL_X, _LBL_Y, 100, 20), _strBeats[i], 25);
				_LBL_Y += 20;
			}
			_LBL_Y += 4;

			if (GUI.Button(new Rect(_LBL_X, _LBL_Y, 100, 20), "Test Play")) {
				// Plays the selected gear's beat with argument 1.
				_BEAT_GEAR.PlayBeat(1f);
			}
			_LBL_Y += 20;
		}

		Lamp _SELOBJ_LAMP = null;
		if (_selObject) {
			if ((_SELOBJ_LAMP = _selObject.GetComponent<Lamp>()) != null) {
				GUI.Label(new Rect(_LBL_X, _LBL_Y, 100, 20), "Lamp Color");
				_LBL_Y += 19;

				// Lamp colour is typed as "r,g,b" in 0..255 and converted with _StringToColor; a
				// malformed string is logged and the lamp is left unchanged.
				if (_CONTROL_NAME == "LampColor") {
					try {
						if (this._StringToColor(this._strLampColor) != _SELOBJ_LAMP.Color) {
							_SELOBJ_LAMP.Color = this._StringToColor(this._strLampColor);
						}
					} catch (Exception _EX) {
						Debug.Log(_EX.Message);
					}
				} else {
					this._strLampColor = this._ColorToString(_SELOBJ_LAMP.Color);
				}
				GUI.SetNextControlName("LampColor");
				this._strLampColor = GUI.TextField(new Rect(_LBL_X, _LBL_Y, 100, 20), this._strLampColor, 25);
				_LBL_Y += 18;

				GUI.Label(new Rect(_LBL_X, _LBL_Y, 100, 20), "Lamp Range");
				_LBL_Y += 19;
				if (_CONTROL_NAME == "LampRange") {
					try {
						if (Convert.ToSingle(_strLampRange) != _SELOBJ_LAMP.Range) {
							_SELOBJ_LAMP.Range = Convert.ToSingle(_strLampRange);
						}
					} catch (Exception _EX) {
						Debug.Log(_EX.Message);
					}
				} else {
					_strLampRange = Convert.ToString(_SELOBJ_LAMP.Range);
					_SELOBJ_LAMP.Range = Convert.ToSingle(_strLampRange);
				}
				GUI.SetNextControlName("LampRange");
				_strLampRange = GUI.TextField(new Rect(_LBL_X, _LBL_Y, 100, 20), _strLampRange, 25);
				_LBL_Y += 18;

				GUI.Label(new Rect(_LBL_X, _LBL_Y, 100, 20), "Lamp Intensity");
				_LBL_Y += 19;
				if (_CONTROL_NAME == "LampIntensity") {
					try {
						if (Convert.ToSingle(_strLampIntensity) != _SELOBJ_LAMP.Intensity) {
							_SELOBJ_LAMP.Intensity = Convert.ToSingle(_strLampIntensity);
						}
					} catch (Exception _EX) {
						Debug.Log(_EX.Message);
					}
				} else {
					_strLampIntensity = Convert.ToString(_SELOBJ_LAMP.Intensity);
					_SELOBJ_LAMP.Intensity = Convert.ToSingle(_strLampIntensity);
				}
				GUI.SetNextControlName("LampIntensity");
				_strLampIntensity = GUI.TextField(new Rect(_LBL_X, _LBL_Y, 100, 20), _strLampIntensity, 25);
				_LBL_Y += 20;

				bool _LAMP_IS_MOVED_T = GUI.Toggle(new Rect(_LBL_X, _LBL_Y, 100, 20), _SELOBJ_LAMP.IsMoved, "is moved");
				if (_LAMP_IS_MOVED_T != _SELOBJ_LAMP.IsMoved) {
					_SELOBJ_LAMP.IsMoved = _LAMP_IS_MOVED_T;
				}
				_LBL_Y += 20;

				// Start, end and duration fields are shown only while the lamp's "is moved" flag
				// is set.
				if (_SELOBJ_LAMP.IsMoved) {
					GUI.Label(new Rect(_LBL_X, _LBL_Y, 100, 20), "Start Position");
					_LBL_Y += 19;
					if (_CONTROL_NAME == "LampStartPosition") {
						try {
							var _LAMP_START = Utilities.ToVector3(_strLampStartPosition);
							if (!_LAMP_START.Equals(_SELOBJ_LAMP.StartPosition)) {
								_SELOBJ_LAMP.StartPosition = _LAMP_START;
							}
						} catch (Exception _EX) {
							Debug.Log(_EX.Message);
						}
					} else {
						_strLampStartPosition = Utilities.FromVector3(_SELOBJ_LAMP.StartPosition);
						_SELOBJ_LAMP.StartPosition = Utilities.ToVector3(_strLampStartPosition);
					}
					GUI.SetNextControlName("LampStartPosition");
					_strLampStartPosition = GUI.TextField(new Rect(_LBL_X, _LBL_Y, 100, 20), _strLampStartPosition, 25);
					_LBL_Y += 20;

					GUI.Label(new Rect(_LBL_X, _LBL_Y, 100, 20), "End Position");
					_LBL_Y += 19;
					if (_CONTROL_NAME == "LampEndPosition") {
						try {
							var _LAMP_END = Utilities.ToVector3(_strLampEndPosition);
							if (!_LAMP_END.Equals(_SELOBJ_LAMP.EndPosition)) {
								_SELOBJ_LAMP.EndPosition = _LAMP_END;
							}
						} catch (Exception _EX) {
							Debug.Log(_EX.Message);
						}
					} else {
						_strLampEndPosition = Utilities.FromVector3(_SELOBJ_LAMP.EndPosition);
						_SELOBJ_LAMP.EndPosition = Utilities.ToVector3(_strLampEndPosition);
					}
					GUI.SetNextControlName("LampEndPosition");
					_strLampEndPosition = GUI.TextField(new Rect(_LBL_X, _LBL_Y, 100, 20), _strLampEndPosition, 25);
					_LBL_Y += 20;

					GUI.Label(new Rect(_LBL_X, _LBL_Y, 100, 20), "Duration");
					_LBL_Y += 19;
					if (_CONTROL_NAME == "LampDuration") {
						try {
							var _LAMP_DURATION = Convert.ToSingle(_strLampDuration);
							if (_SELOBJ_LAMP.Duration != _LAMP_DURATION) {
								_SELOBJ_LAMP.Duration = _LAMP_DURATION;
							}
						} catch (Exception _EX) {
							Debug.Log(_EX.Message);
						}
					} else {
						_strLampDuration = Convert.ToString(_SELOBJ_LAMP.Duration);
						_SELOBJ_LAMP.Duration = Convert.ToSingle(_strLampDuration);
					}
					GUI.SetNextControlName("LampDuration");
					_strLampDuration = GUI.TextField(new Rect(_LBL_X, _LBL_Y, 100, 20), _strLampDuration, 25);
					_LBL_Y += 20;
				}
			}
		}

		Jewelry _SELOBJ_JEWELRY = null;
		if (_selObject) {
			if ((_SELOBJ_JEWELRY = _selObject.GetComponent<Jewelry>()) != null) {
				GUI.Label(new Rect(_LBL_X, _LBL_Y, 100, 20), "Jewelry");
				_LBL_Y += 19;

				// Toggling a jewel pushes an undo entry before the change.
				bool _JEWELRY_TOGGLED = GUI.Toggle(new Rect(_LBL_X, _LBL_Y, 100, 20), _SELOBJ_JEWELRY.IsEnabled, "Enabled");
				if (_JEWELRY_TOGGLED != _SELOBJ_JEWELRY.IsEnabled) {
					_MODEL.PushUndo();
					_SELOBJ_JEWELRY.IsEnabled = _JEWELRY_TOGGLED;
				}
				_LBL_Y += 20;
			}
		}

		Jumper _SELOBJ_JUMPER = null;
		if (_selObject) {
			if ((_SELOBJ_JUMPER = _selObject.GetComponent<Jumper>()) != null) {
				GUI.Label(new Rect(_LBL_X, _LBL_Y, 100, 20), "Jumper");
				_LBL_Y += 19;

				// Jumper Kind is a set of bit flags. Clearing subtracts only the bits that are
				// set: with Kind = Red|Green, unchecking R leaves Green. Each change recomputes
				// gear relationships.
				bool _JUMPER_RED_TOGGLED = GUI.Toggle(new Rect(_LBL_X, _LBL_Y, 33, 20), (Jumper.Red == (_SELOBJ_JUMPER.Kind & Jumper.Red)), "R");
				if (_JUMPER_RED_TOGGLED != (Jumper.Red == (_SELOBJ_JUMPER.Kind & Jumper.Red))) {
					_MODEL.PushUndo();
					_SELOBJ_JUMPER.Kind = (_JUMPER_RED_TOGGLED) ? _SELOBJ_JUMPER.Kind | Jumper.Red : _SELOBJ_JUMPER.Kind - (_SELOBJ_JUMPER.Kind & Jumper.Red);
					_MODEL.CalcRelationShipOfGears();
				}

				bool _JUMPER_YELLOW_TOGGLED = GUI.Toggle(new Rect(_LBL_X + 33, _LBL_Y, 33, 20), (Jumper.Yellow == (_SELOBJ_JUMPER.Kind & Jumper.Yellow)), "Y");
				if (_JUMPER_YELLOW_TOGGLED != (Jumper.Yellow == (_SELOBJ_JUMPER.Kind & Jumper.Yellow))) {
					_MODEL.PushUndo();
					_SELOBJ_JUMPER.Kind = (_JUMPER_YELLOW_TOGGLED) ? _SELOBJ_JUMPER.Kind | Jumper.Yellow : _SELOBJ_JUMPER.Kind - (_SELOBJ_JUMPER.Kind & Jumper.Yellow);
					_MODEL.CalcRelationShipOfGears();
				}

				bool _JUMPER_GREEN_TOGGLED = GUI.Toggle(new Rect(_LBL_X + 66, _LBL_Y, 33, 20), (Jumper.Green == (_SELOBJ_JUMPER.Kind & Jumper.Green)), "G");
				if (_JUMPER_GREEN_TOGGLED != (Jumper.Green == (_SELOBJ_JUMPER.Kind & Jumper.Green))) {
					_MODEL.PushUndo();
					_SELOBJ_JUMPER.Kind = (_JUMPER_GREEN_TOGGLED) ? _SELOBJ_JUMPER.Kind | Jumper.Green : _SELOBJ_JUMPER.Kind - (_SELOBJ_JUMPER.Kind & Jumper.Green);
					_MODEL.CalcRelationShipOfGears();
				}
				_LBL_Y += 20;
			}
		}

		_LBL_Y += 5;

		int _SCREEN_HEIGHT = Screen.height - 7;

		// Filler box down to Screen.height - 7, drawn only when at least 45 pixels remain.
		if (_LBL_Y + 45 < _SCREEN_HEIGHT) {
			GUI.Box(new Rect(_LBL_X, _LBL_Y, 100, _SCREEN_HEIGHT - _LBL_Y), string.Empty, SkinCustom.customStyles[4]);
			_LBL_Y += 5;
		}

		GUILayout.EndArea();
	}

	private void DrawParts()
	{
		// One scroll position per tab, allocated on first use.
		if (null == _loadPartPositions) {
			var _CAPTION_SIZE = PuzzleManagerCaptions.Captions.Length;
			_loadPartPositions = new List<Vector2>(_CAPTION_SIZE);
			for (int i = 0; i < _CAPTION_SIZE; i++) {
				_loadPartPositions.Add(Vector2.zero);
			}
		}

		GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
		GUI.contentColor = new Color(0.6f, 0.6f, 0.6f);
		GUI.Label(new Rect(10, 3, 824, 20), "Press the ESC key to return to the puzzle screen.");

		var _LBL_X = 10f;
		var _LBL_Y = 25f;
		// Tabs are labelled with element [tab][0][0]; the current tab uses the highlighted style.
		for (int tab = 0; tab < PuzzleManagerCaptions.Captions.Length; tab++) {
			GUIStyle _STYLE = (tab != _tabIndex) ? SkinCustom.button : SkinCustom.customStyles[2];
			if (GUI.Button(new Rect(_LBL_X + tab * 108, _LBL_Y, 103, 20), PuzzleManagerCaptions.Captions[tab][0][0], _STYLE)) {
				_tabIndex = tab;
			}
		}

		GUI.contentColor = Color.white;
		var _PARTS_GROUP = PuzzleManagerCaptions.Captions[_tabIndex];
		_LBL_X = 10;
		_LBL_Y = 25;
		// First pass, measure only: rows start at index 1, element 1 onward. A non-empty name
		// takes a 108-pixel slot and an empty string a 15-pixel gap, and a line wraps when the
		// next button would come within 16 pixels of the right edge. On a 1024-wide screen nine
		// buttons fit per line. This pass must match the drawing pass below, or the scroll height
		// will be wrong.
		for (int groupIndex = 1; groupIndex < _PARTS_GROUP.Length; groupIndex++) {
			var _PARTS_ROW = _PARTS_GROUP[groupIndex];
			for (int elemIndex = 1; elemIndex < _PARTS_ROW.Length; elemIndex++) {
				if (Screen.width <= _LBL_X + 103 + 16) {
					_LBL_X = 10;
					_LBL_Y += 98;
				}

				if (_PARTS_ROW[elemIndex] != string.Empty) {
					_LBL_X += 108;
				} else {
					_LBL_X += 15;
				}
			}

			// Each row block ends with 98 pixels for its buttons and 20 for the next row's note
			// label.
			_LBL_Y += 98 + (20);
			_LBL_X = 10;
		}

		// The scroll area starts 48 pixels down, below the hint and the tab bar, and its content
		// height is the measured total.
		var _SCREEN_FULL_RECT = new Rect(0, 48, Screen.width, Screen.height - 48);
		var _VIEW_RECT = new Rect(0, 0, Screen.width - 20, _LBL_Y);
		_loadPartPositions[_tabIndex] = GUI.BeginScrollView(_SCREEN_FULL_RECT, _loadPartPositions[_tabIndex], _VIEW_RECT);

		var _CURRENT_PREFAB_NAME = PuzzleManagerCaptions.GetCaptionName(this._lastUsedPrefabName);

		_LBL_X = 10;
		_LBL_Y = 25;
		for (int groupIndex = 1; groupIndex < _PARTS_GROUP.Length; groupIndex++) {
			var _PARTS_ROW = _PARTS_GROUP[groupIndex];
			// Element 0 of each row is the note drawn above it.
			var _ROW_NOTES = _PARTS_ROW[0]; // _PARTS_ROW[0] == noteText
			GUI.Label(new Rect(_LBL_X, _LBL_Y - 20, 824, 20), _ROW_NOTES);

			for (int elemIndex = 1; elemIndex < _PARTS_ROW.Length; elemIndex++) {
				var _NORMAL_PART_NAME = _PARTS_ROW[elemIndex];
				if (Screen.width <= _LBL_X + 103 + 16) {
					_LBL_X = 10;
					_LBL_Y += 98;
				}

				if (_NORMAL_PART_NAME != string.Empty) {
					Texture _IMAGE = Resources.Load("Captions/" + _NORMAL_PART_NAME) as Texture;
					GUIStyle _STYLE = (_NORMAL_PART_NAME != _CURRENT_PREFAB_NAME) ? SkinCustom.button : SkinCustom.customStyles[2];
					if (GUI.Button(new Rect(_LBL_X, _LBL_Y, 103, 88), new GUIContent(_IMAGE, _NORMAL_PART_NAME), _STYLE)) {
						// Picking a part sets the placement prefab, which also sets the tab,
						// returns to the main screen and saves the editor settings.
						this._currentPrefabName = _NORMAL_PART_NAME;
						this._showMenuIndex = 0;

						PuzzleModel.Singleton.SaveToFile();
					}

					_LBL_X += 108;
				} else {
					_LBL_X += 15;
				}
			}

			_LBL_Y += 98 + (20);
			_LBL_X = 10;
		}

		GUI.EndScrollView();
		GUILayout.EndArea();
	}

	private void DrawMaterials()
	{
		// Material tiles are 131 pixels square with 4-pixel gaps and rows 161 apart, measured
		// first and drawn second like the parts palette.
		PuzzleModel _MODEL = PuzzleModel.Singleton;

		ComboBox.IsFocusBlock = false;
		GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
		GUI.contentColor = new Color(0.6f, 0.6f, 0.6f);

		GUI.Label(new Rect(10, 3, 1048, 20), "Press the ESC key to return to the puzzle screen.");
		GUI.contentColor = Color.white;

		var _LBL_X = 10f;
		var _LBL_Y = 25f;

		// 리스트의 크기를 계산하기 위해서 기와 배경을 로드 및 출력하지 않고 Layout 계산을 한다. 줄바꿈 및 라벨 처리
		for (int materialIndex = 0; materialIndex < PuzzleManagerCaptions.Materials.Length; materialIndex++) {
			if (Screen.width <= _LBL_X + 131 + 16) {
				_LBL_X = 10;
				_LBL_Y += 131 + (10 + 20);
			}

			_LBL_X += 131 + 4;
		}

		// Adds the height of the last tile row.
		_LBL_Y += 131 + (10 + 20);
		_LBL_X = 10;

		var _SCREEN_FULL_RECT = new Rect(0, 24, Screen.width, Screen.height - 24);
		var _VIEW_RECT = new Rect(0, 0, Screen.width - 20, _LBL_Y);
		_positionMaterialList = GUI.BeginScrollView(_SCREEN_FULL_RECT, _positionMaterialList, _VIEW_RECT);

		_LBL_X = 10;
		_LBL_Y = 25;
		for (int materialIndex = 0; materialIndex < PuzzleManagerCaptions.Materials.Length; materialIndex++) {
			var _MATERIAL = PuzzleManagerCaptions.Materials[materialIndex];

			if (Screen.width <= _LBL_X + 131 + 16) {
				_LBL_X = 10;
				_LBL_Y += 131 + (10 + 20);
			}

			Texture _IMAGE = Resources.Load("Captions/Material_" + _MATERIAL) as Texture;

			GUI.Label(new Rect(_LBL_X, _LBL_Y - 20, 131, 20), _MATERIAL, SkinCustom.customStyles[6]);
			if (GUI.Button(new Rect(_LBL_X, _LBL_Y, 131, 131), new GUIContent(_IMAGE, _MATERIAL), SkinCustom.button)) {
				// A click applies the material to every selected object and renames the placement
				// prefab to its variant for that material; no undo entry is pushed.
				GameObject[] _SELECTED_ALL_OBJECTS = _MODEL.GetSelectedAllObjects();
				foreach (GameObject o in _SELECTED_ALL_OBJECTS) {
					// 부품에 따른 재질 변경
					_MODEL.ChangeMaterialOfObject(o, _MATERIAL);
				}

				// 선택 도구에 따른 재질 변경 - 실제로 배치하지는 않지만, 경우에 따라 필요할 수 있기 때문에, 일단 처리한다
				_currentPrefabName = _MODEL.ChangeMaterialName(this._currentPrefabName, _MATERIAL);
				this._showMenuIndex = 0;
			}

			_LBL_X += 131 + 4;
		}

		GUI.EndScrollView();
		GUILayout.EndArea();
	}

	/// <summary>
	/// Background choices in display order; each name is also the file name looked up under
	/// Gradations.
	/// </summary>
	private static readonly string[] _backgrounds = {
		"no background",
		"CubicWorld", "ClockHouse", "OpenWindows", "QueenOfHearts", "WindTurbine",
		"Gradation_00", "Gradation_01", "Gradation_02", "Gradation_03", "Gradation_04",
		"Gradation_05", "Gradation_06", "Gradation_07", "Gradation_08", "Gradation_09",
		"Gradation_10", "Gradation_11", "Gradation_12", "Gradation_13", "Gradation_14",
		"Gradation_15", "Gradation_16", "Gradation_17", "Gradation_18", "Gradation_19",
		"Gradation_20", "Gradation_21", "Gradation_22", "Gradation_23", "Gradation_24",
		"Gradation_25", "Gradation_26", "Gradation_27", "Gradation_28", "Gradation_29",
		"Gradation_30", "Gradation_31", "Gradation_32", "Gradation_33", "Gradation_34",
		"Gradation_35", "Gradation_36", "Gradation_37", "Gradation_38", "Gradation_39",
		"Gradation_40", "Gradation_41", "Gradation_42", "Gradation_43", "Gradation_44",
		"Gradation_45", "Gradation_46", "Gradation_47", "Gradation_48", "Gradation_49",
		"Gradation_50", "Gradation_51", "Gradation_52", "Gradation_53", "Gradation_54", "Gradation_55",
	};
	private void DrawBackgrounds()
	{
		// Background tiles are 97x131 at a 101-pixel pitch, with rows 161 apart, measured first
		// and drawn second.
		PuzzleModel _MODEL = PuzzleModel.Singleton;

		GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
		GUI.contentColor = new Color(0.6f, 0.6f, 0.6f);

		GUI.Label(new Rect(10, 3, 776, 20), "Press the ESC key to return to the puzzle screen.");
		GUI.contentColor = Color.white;

		var _LBL_X = 10f;
		var _LBL_Y = 25f;

		// 리스트의 크기를 계산하기 위해서 기와 배경을 로드 및 출력하지 않고 Layout 계산을 한다. 줄바꿈 및 라벨 처리
		for (int backgroundIndex = 0; backgroundIndex < _backgrounds.Length; backgroundIndex++) {
			if (Screen.width <= _LBL_X + 97 + 16) {
				_LBL_X = 10;
				_LBL_Y += 131 + (10 + 20);
			}

			_LBL_X += 97 + 4;
		}

		_LBL_Y += 131 + (10 + 20);
		_LBL_X = 10;

		var _SCREEN_FULL_RECT = new Rect(0, 24, Screen.width, Screen.height - 24);
		var _VIEW_RECT = new Rect(0, 0, Screen.width - 20, _LBL_Y);
		_positionBackgroundList = GUI.BeginScrollView(_SCREEN_FULL_RECT, _positionBackgroundList, _VIEW_RECT);

		_LBL_X = 10;
		_LBL_Y = 25;

		for (int backgroundIndex = 0; backgroundIndex < _backgrounds.Length; backgroundIndex++) {
			var _BG_IMAGE = _backgrounds[backgroundIndex];

			if (Screen.width <= _LBL_X + 97 + 16) {
				_LBL_X = 10;
				_LBL_Y += 131 + (10 + 20);
			}

			Texture _IMAGE = Resources.Load("Gradations/" + _BG_IMAGE) as Texture;
			// If the image loads, the button has no text and the image plus a name label above it
			// are drawn over it; if not, the button shows the name.
			GUIContent _LABEL = (_IMAGE) ? new GUIContent(string.Empty) : new GUIContent(_BG_IMAGE);
			if (GUI.Button(new Rect(_LBL_X, _LBL_Y, 97, 131), _LABEL, SkinCustom.button)) {
				// Sets both the stage's stored background and the scene.
				_MODEL.CurrentStage.Background = _BG_IMAGE;

				this.SetBackground(_BG_IMAGE);

				this._showMenuIndex = 0;
			}

			if (null != _IMAGE) {
				GUI.Label(new Rect(_LBL_X, _LBL_Y - 20, 97, 20), _BG_IMAGE, SkinCustom.customStyles[6]);
				GUI.DrawTexture(new Rect(_LBL_X + 0 + 1, _LBL_Y + 0 + 1, 94, 128), _IMAGE);
			}

			_LBL_X += 101;
		}

		GUI.EndScrollView();
		GUILayout.EndArea();
	}

	/// <summary>
	/// 빠른 맞추기
	/// </summary>
	/// <param name='selObj'>
	/// Sel object.
	/// </param>
	private void Fit(GameObject selObj)
	{
		// Nothing to fit when no object is shown in the property fields, or when it is locked.
		if (!selObj) {
			return;
		}

		PuzzleModel _MODEL = PuzzleModel.Singleton;

		Part _PART = selObj.GetComponent<Part>();
		if (_PART.IsLocked) {
			return;
		}

		// Gears try three strategies in order: centre onto a pivot under any of its parts, fit
		// against one neighbouring part, or fit between two neighbours.
		if (_PART is Gear) {
			Gear _GEAR = _PART as Gear;

			// 1이면 다른 기어위에 놓여진것 ===> 안쪽 기어에 맞추기
			foreach (GearPart g in _GEAR.GearParts) {
				GameObject _DROP_PIVOT = _MODEL.PickupPivotObjectWithRadius(_PART.Position2D, _PART.Depth, g.RadiusOuter);
				if (_DROP_PIVOT) {
					Part _DROP_PIVOT_PART = _DROP_PIVOT.GetComponent<Part>();
					_MODEL.PushUndo();
					_PART.Position2D = _DROP_PIVOT_PART.Position2D;
					_MODEL.CalcRelationShipOfGears();
					return;
				}
			}

			// With one neighbour, the gear's part at that neighbour's depth is fitted against it;
			// the undo entry is cancelled if the model reports failure.
			var _NEXT_GEAR_PART = _GEAR.GetAllNextGearParts();
			if (_NEXT_GEAR_PART.Length == 1) {
				// 2이면 다른 기어중 하나의 옆에 놓여진 것 ===> 양쪽에 끼워맞추기
				GearPart _TARGET_PART = null;
				foreach (GearPart g in _GEAR.GearParts) {
					if (g.Depth == _NEXT_GEAR_PART[0].Depth) {
						_TARGET_PART = g;
						break;
					}
				}
				if (_TARGET_PART != null) {
					_MODEL.PushUndo();
					if (_MODEL.FitFromOneGearPart(_TARGET_PART, _NEXT_GEAR_PART[0])) {
						_MODEL.CalcRelationShipOfGears();
					} else {
						_MODEL.CancelPushUndo();
					}
				}
			} else if (2 <= _NEXT_GEAR_PART.Length) {
				// 3이면 다른 기어중 둘의 옆에 놓여진 것 ===> 한쪽에 끼워맞추기 + 선택기어 이동
				var _FIT_COUNTER = _NEXT_GEAR_PART.Length + _fitFactor++;
				// The pair is chosen by a rotating counter. With three neighbours, the first call
				// uses indices 0 and 1, the next 1 and 2, then 2 and 0, since the second index
				// wraps to 0.
				int _INDEX_0 = _FIT_COUNTER % _NEXT_GEAR_PART.Length;
				int _INDEX_1 = _INDEX_0 + 1;
				if (_NEXT_GEAR_PART.Length <= _INDEX_1) {
					_INDEX_1 = 0;
				}

				// Neighbours on the same depth are fitted with one two-part call; on different
				// depths, 25 alternating one-part fits are run against each neighbour in turn.
				if (_NEXT_GEAR_PART[_INDEX_0].Depth == _NEXT_GEAR_PART[_INDEX_1].Depth) {
					// 2개의 비교대상이 같은 거리에 존재하는건 두가지 방법으로 결정할 수 있다
					GearPart _TARGET_PART = null;
					foreach (GearPart g in _GEAR.GearParts) {
						if (g.Depth == _NEXT_GEAR_PART[_INDEX_0].Depth) {
							_TARGET_PART = g;
							break;
						}
					}

					if (_TARGET_PART != null) {
						_MODEL.PushUndo();
						if (_MODEL.FitFromTwoGearParts(_TARGET_PART, _NEXT_GEAR_PART[_INDEX_0], _NEXT_GEAR_PART[_INDEX_1])) {
							_MODEL.CalcRelationShipOfGears();
						} else {
							_MODEL.CancelPushUndo();
						}
					}
				} else {
					// 두개의 비교대상중 한번씩 선택해서 양쪽끼워맞추기를 여러번 통과해서 수렴될 수 있도록 유도한다.
					GearPart[] _TARGET_PART = new GearPart[2];
					for (int j = 0; j < 2; j++) {
						// Without a break, the last gear part at the matching depth is the one
						// used.
						foreach (GearPart g in _GEAR.GearParts) {
							if (g.Depth == _NEXT_GEAR_PART[j == 0 ? _INDEX_0 : _INDEX_1].Depth) {
								_TARGET_PART[j] = g;
							}
						}
					}

					if (_TARGET_PART[0] != null && _TARGET_PART[1] != null) {
						_MODEL.PushUndo();
						for (int j = 0; j < 25; j++) {
							_MODEL.FitFromOneGearPart(_TARGET_PART[0], _NEXT_GEAR_PART[_INDEX_0], true);
							_MODEL.FitFromOneGearPart(_TARGET_PART[1], _NEXT_GEAR_PART[_INDEX_1], true);
						}
						_MODEL.CalcRelationShipOfGears();
					}
				}
			}
		} else if (_PART is Arrow || _PART is Jewelry || _PART is Jumper) {
			// 방향표시판, 보석, 점퍼는 Pivot에 맞추기
			for (int depth = _PART.Depth - 1; 0 <= depth; depth--) {
				GameObject _DROP_PIVOT = _MODEL.PickupPivotObjectWithRadius(_PART.Position2D, depth, 2.25f);
				if (_DROP_PIVOT) {
					Part _DROP_PIVOT_PART = _DROP_PIVOT.GetComponent<Part>();
					_MODEL.PushUndo();
					_PART.Position2D = _DROP_PIVOT_PART.Position2D;
					_MODEL.CalcRelationShipOfGears();
					break;
				}
			}
		} else if (_PART is Pivot) {
			// Pivot, Spring 혹은 Pivot인데 회전 피드백을 수용하는 Pivot이면 회전에 맞추기
			Pivot _PIVOT = selObj.GetComponent<Pivot>();
			// Pivots check every depth they span, Depth through Depth+Size-1. Each gear found
			// moves the pivot with its own undo entry, so the gear on the highest spanned depth
			// decides the final position.
			for (int depth = _PIVOT.Depth; depth < _PIVOT.Depth + _PIVOT.Size; depth++) {
				GameObject _DROP_GEAR = _MODEL.PickupGearObject(_PART.Position2D, depth);
				if (_DROP_GEAR) {
					Part _DROP_GEAR_PART = _DROP_GEAR.GetComponent<Part>();
					_MODEL.PushUndo();
					_PART.Position2D = _DROP_GEAR_PART.Position2D;
					_MODEL.CalcRelationShipOfGears();
				}
			}
		} else if (_PART is Locker) {
			// 자물쇠 - 안쪽 기어에 맞추기
			GameObject _PIVOT = _MODEL.PickupPivotObjectWithRadius(_PART.Position2D, _PART.Depth, Locker.Radius);
			if (_PIVOT) {
				Part _PIVOT_PART = _PIVOT.GetComponent<Part>();
				_MODEL.PushUndo();
				_PART.Position2D = _PIVOT_PART.Position2D;
			} else {
				GameObject _GEAR = _MODEL.PickupGearObject(_PART.Position2D, _PART.Depth);
				if (_GEAR) {
					Locker _LOCKER = selObj.GetComponent<Locker>();
					Gear _GEAR_PART = _GEAR.GetComponent<Gear>();
					if (_GEAR_PART.GearParts.Length == _LOCKER.Size) {
						_MODEL.PushUndo();
						_PART.Position2D = _GEAR_PART.Position2D;
					}
				}
			}
		}
	}

	/// <summary>
	/// Snaps the selection to the grid as one undoable step and updates gear relationships.
	/// </summary>
	public void Snap()
	{
		PuzzleModel _MODEL = PuzzleModel.Singleton;
		_MODEL.PushUndo();
		_MODEL.ApplySnapToSelectedObjects();
		_MODEL.CalcRelationShipOfGears();
	}

	/// <summary>
	/// Shifts OffsetZ for an unlocked decoration, fence, base or lamp. The undo entry is pushed
	/// even when no part qualifies.
	/// </summary>
	public void UpAndDown(float offset)
	{
		PuzzleModel _MODEL = PuzzleModel.Singleton;
		_MODEL.PushUndo();

		Part _PART = _selObject ? _selObject.GetComponent<Part>() : null;

		if (_PART && !_PART.IsLocked) {
			if (_PART is Decoration || _PART is Fence || _PART is Base || _PART is Lamp) {
				_PART.OffsetZ += offset;
			}
		}
	}

	/// <summary>
	/// The working depth is saved with the editor settings.
	/// </summary>
	private void SetDepth(int depth)
	{
		PuzzleModel _MODEL = PuzzleModel.Singleton;
		_MODEL.CurrentDepth = depth;
		_MODEL.SaveToFile();
	}

	/// <summary>
	/// Swaps each unlocked selected part for its sibling in the given direction. If none changed,
	/// the undo entry is cancelled; otherwise the shown object is refreshed, and with a single
	/// selection and auto-select the placement prefab follows it.
	/// </summary>
	private void ShiftPart(int offset)
	{
		PuzzleModel _MODEL = PuzzleModel.Singleton;
		_MODEL.PushUndo();

		GameObject[] _SELECTED_ALL_OBJECTS = _MODEL.GetSelectedAllObjects();
		bool _DIRTY = false;
		foreach (GameObject o in _SELECTED_ALL_OBJECTS) {
			Part _PART = o.GetComponent<Part>();
			if (!_PART.IsLocked && _MODEL.ChangePartToSiblingPart(o, offset)) {
				_DIRTY = true;
			}
		}

		if (_DIRTY) {
			_selObject = _MODEL.GetSelectedObject();
			if (_selObject && _MODEL.IsAutoSelectPrefab && _SELECTED_ALL_OBJECTS.Length == 1) {
				this._currentPrefabName = _selObject.name;
			}
		} else {
			_MODEL.CancelPushUndo();
		}
	}

	/// <summary>
	/// Adds the delta, clamps to _minZoom.._maxZoom and repositions the camera at the current
	/// angle; from ZoomDelta(-1.66) at ratio _minZoom + 1, the result is clamped to _minZoom.
	/// </summary>
	protected override void ZoomDelta(float deltaZ)
	{
		_zoomRatio += deltaZ;
		_zoomRatio = Mathf.Max(_minZoom, Mathf.Min(_maxZoom, _zoomRatio));

		this.SetCameraPosition(_cameraBoxMoveAngle, _zoomRatio);
	}

	/// <summary>
	/// 다이얼로그를 확인한다
	/// </summary>
	private void LoadDialogs()
	{
		// The conversation key is the serial number plus "-0", so serial "12" loads "12-0"; when
		// none is found the dialog area is hidden.
		var _CONVERSATION = DialogManager.GetConversation(PuzzleModel.Singleton.CurrentStage.SerialNo + "-" + 0); // 1번 항목을 우선적으로 로드한다
		if (_CONVERSATION != null) {
			this._dialog = _CONVERSATION.AllString();
		} else {
			this._dialog = null;
		}
	}

	/// <summary>
	/// Runs from Start once the stage is in place, refreshing the dialog text and the object
	/// counts.
	/// </summary>
	public override void PostprocessAfterLoading()
	{
		this.LoadDialogs();
		this.CalcCountsOfObjects();
	}
}
