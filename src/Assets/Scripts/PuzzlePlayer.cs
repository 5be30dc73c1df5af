/*
 * Runs one play session of a gear puzzle stage. Awake builds the board from the stage data and
 * takes the player's gears off it into a shuffled scroll strip along the bottom of the screen. It
 * also lays out the dashboard and any opening conversation. Update is a touch state machine keyed
 * on _touchMode: it scrolls the strip, drags gears onto pivots, pulls placed gears back out with a
 * long press, pans, zooms and tilts the camera, and runs the clock. When every referee reports
 * completion it scores once, saves records and gold, and eases the camera home. OnGUI draws the
 * dashboard, conversation, pause or timeout doors and clear board, and dialog callbacks carry the
 * exit choices.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Most session settings are static, so a menu scene can set them before this scene loads. A
/// ReturnLevel of "PuzzleManager" marks a launch from the editor, which changes stage lookup, exit
/// targets and scene history handling throughout.
/// </summary>
public sealed class PuzzlePlayer : PuzzleBase {
    #region Properties
    /// <summary>
    /// Scene that ExitToScene loads. Most exit paths rewrite it only when it holds a value other
    /// than the editor's "PuzzleManager".
    /// </summary>
    public static string ReturnLevel = "PuzzleManager";
    /// <summary>
    /// When non-empty, Awake takes the scroll gears from this JSON instead of from the board and
    /// starts the session with every completion flag already set.
    /// </summary>
    public static string JsonOfScrolls = string.Empty;
    /// <summary>
    /// When set, Awake loads the board from this table instead of from the stage Contents JSON.
    /// </summary>
    public static Hashtable HashtableOfObjects;
    private static bool _doSendDebugRecord = false;
    public static  bool DoSendDebugRecord {
        get { return _doSendDebugRecord; }
        set { _doSendDebugRecord = value; }
    }

    /// <summary>
    /// Static, so it survives scene loads; Awake copies the model's current stage only while it is
    /// still null.
    /// </summary>
    private static PuzzleStage _stage = null;
    public static PuzzleStage Stage {
        get { return _stage; }
        set { _stage = value; }
    }

    /// <summary>
    /// Reads and writes through to the stage, so _stage must be set by Awake first; a zero cycle
    /// also lets the stage-clear sound play on completion.
    /// </summary>
    public override float BeatCycle {
        get { return _stage.BeatCycle; }
        set { _stage.BeatCycle = value; }
    }

    /// <summary>
    /// Stage entry used for the dashboard number, medals, floor unlocking and the next-stage offer;
    /// Awake replaces it only for editor launches.
    /// </summary>
    public static StageInfo SI;
    /// <summary>
    /// Filled by Awake from SI.Next() and read by the pause doors and MoveNextStage, both of which
    /// also accept null.
    /// </summary>
    public static StageInfo _nextSI;

    /// <summary>
    /// Card level passed to the model to pick which user gears come off the board; levels 1 and 2
    /// also cut the score to 80% and 10%.
    /// </summary>
    private static uint _easyCardLevel;
    /// <summary>
    /// Shortens the long-press window for pulling a placed gear out, from 0.5 to 2.5 seconds down
    /// to 0.25 to 0.7 seconds.
    /// </summary>
    private static bool _quickCard;
    public static uint EasyCardLevel {
        get { return _easyCardLevel; }
        set { _easyCardLevel = value; }
    }
    public static bool QuickCard {
        get { return _quickCard; }
        set { _quickCard = value; }
    }

    public AudioClip AudioClipStageClear;
    public AudioClip AudioClipTireOff;
    public AudioClip AudioCompleteGearGo;
    public AudioClip AudioCompleteGearBack;
    #endregion

    #region Private_Data
    /// <summary>
    /// The scroll strip: gears the player still has to place, in left-to-right order; each is
    /// parented to this object, and its Gear.ScrollPosition is its distance from the first gear
    /// along the strip.
    /// </summary>
    private List<GameObject> _scrollObjects;
    /// <summary>
    /// State of the input state machine in Update; the door states make Update return early and
    /// select what OnGUI draws.
    /// </summary>
    private TouchMode _touchMode;
    /// <summary>
    /// Distance from the first to the last gear centre in the strip, as GetScrollWidth computes it;
    /// the scroll offset is pulled back into 0 to this value.
    /// </summary>
    private float _scrollWidth;
    private bool _introZoomRatioDo = false;
    /// <summary>
    /// Zoom target eased to after the intro and after completion, clamped into the zoom limits set
    /// in Awake.
    /// </summary>
    private float _introZoomRatio = 1f;
    /// <summary>
    /// Completion runs in three one-way steps: first when all referees report completion, second
    /// once scoring and saving have run, third once the camera has settled and the clear steps have
    /// run.
    /// </summary>
    private bool _isFirstCompleted = false;
    private bool _isSecondCompleted = false;
    private bool _isThirdCompleted = false;
	/// <summary>
	/// Set when the completion camera ease comes close enough to the stage start view; the debug
	/// player sets it at once to skip that ease.
	/// </summary>
	private bool _isNextScene = false;
    /// <summary>
    /// Seconds on the clock: counts down from TimeLimit, or up from 0 when TimeLimit is 0, and only
    /// once the conversation is finished.
    /// </summary>
    private float _playTime = 0f;
    /// <summary>
    /// Seconds since the session began, counted every frame including pauses; it times the
    /// time-attack banner and the blinking cursors and texts.
    /// </summary>
    private float _purePlayTime = 0f;
    /// <summary>
    /// _lastScore is the stored best from before this play, or 0 when none exists, which the clear
    /// board reads as a first record.
    /// </summary>
    private uint _score = 0u, _lastScore = 0u;
	/// <summary>
	/// Static, so Awake resets them each session; _totalRanking and _ranking are filled later by
	/// the server callback, and the clear board waits for _totalRanking to become non-zero.
	/// </summary>
	private static uint _goldCount = 0u, _medalCount = 3u, _totalRanking = 0u, _ranking = 0u;
    /// <summary>
    /// Gold actually added by this play: only the part of the medal's gold above what the stage had
    /// paid out before.
    /// </summary>
    private uint _gainGoldCount = 0u;
    /// <summary>
    /// Page of _conversation on screen; when it reaches Count, the conversation is over.
    /// </summary>
    private int _dialogIndex = 0;
	private Texture _dialogFrame = null;
	private Rect _dialogFrameRect;
	private Texture _dialogNextIcon = null;
	private Rect _dialogNextIconRect;
	private Conversation _conversation = null;
	private bool _isFinishedConversation = false;

    /// <summary>
    /// UserScale is the gear size in the strip, MoveScale the size while dragged free, and UserGap
    /// the extra world-unit spacing between neighbouring strip gears.
    /// </summary>
    private float UserScale = 0.37f, MoveScale = 0.3f, UserGap = 0.1f;
    /// <summary>
    /// Seconds the pause and timeout doors take to close or open.
    /// </summary>
    private static readonly float _doorDuration = 0.5f;

    protected override Color _ambLightColor { get { return _stage.AmbientLight; } }
    protected override Color _mainLightColor { get { return _stage.MainLightColor; } }
    protected override float _mainLightIntensity { get { return _stage.MainLightIntensity; } }
    protected override Color _reflectedLightColor { get { return _stage.ReflectedLightColor; } }
    protected override float _reflectedLightIntensity { get { return _stage.ReflectedLightIntensity; } }
    protected override Color _backgroundColor { get { return _stage.BackgroundColor; } }

    #region Dashboard
    private const float _dashBoardYOffset = 4.98f;
    private Hashtable _htDBTexTimeLetters = new Hashtable();
    /// <summary>
    /// Seven glyph slots for a clock shaped h:mm:ss: slot 0 hours, slots 1 and 4 colons, 2 and 3
    /// minutes, 5 and 6 seconds.
    /// </summary>
    private Texture[] _texPlayTime = new Texture[7];
    private Rect[] _rectPlayTime = new Rect[7];
    /// <summary>
    /// Slot centres as screen ratios, so OnGUI can recentre a slot when a digit glyph of another
    /// width replaces it.
    /// </summary>
    private Vector2[] _v2PlayTime = new Vector2[7];
    private Texture _texDBPause;
    private Rect _rectDBPause;
    private Texture _texDBGear;
    private Rect _rectDBGear;
    private Texture _texDBDots;
    private Rect _rectDBDots;
    private Texture[] _texDBStageNumbers;
    private Rect[] _rectDBStageNumbers;

    public  AudioSource CompletedRatioAudioSource;
    /// <summary>
    /// Left edge of the clock as a ratio of the GUI width, chosen so the clock sits centred.
    /// </summary>
    private float _playTimeLeft;
    /// <summary>
    /// Screen-ratio x range along which the progress gear travels as the completion ratio goes from
    /// 0 to 1.
    /// </summary>
    private float _startCompleteRatioX;
    private float _endCompleteRatioX;
    private float _completeRatioY;
    /// <summary>
    /// Progress gear rotation in degrees, 360 times the completion ratio.
    /// </summary>
    private float _completeGearAngle;
    #endregion

    #region Callbacks
	/// <summary>
	/// While true, Update eases the strip toward its target without the end spring; the first
	/// scroll touch or reaching the target clears it.
	/// </summary>
	private bool _introUserGearDo = true;

    /// <summary>
    /// Strip gear that the current scroll touch started on, or null; dragging it up out of the
    /// strip area turns it into the grip object.
    /// </summary>
    private GameObject _scrollMouseTouchGameObject;
    private Vector3 _scrollMouseTouchPosition3D = Vector3.zero;
    /// <summary>
    /// Scroll offset: the strip distance that sits at x 0, the crest of the curve;
    /// _scrollPosition3DLerpX is the target it eases toward.
    /// </summary>
    private float _scrollPosition3DX;
    private float _scrollPosition3DLerpX;
    /// <summary>
    /// Finger distance in pixels at the previous pinch frame, compared with the next frame to get
    /// the zoom step.
    /// </summary>
    private float _moveMouseTouchDistance;
    private Vector2 _moveMouseTouchPoint2D = Vector2.zero;
    private Quaternion _moveMouseTouchQuaternion = Quaternion.identity;
    /// <summary>
    /// Camera box target position; Update eases the camera box toward it and pulls it back in when
    /// it leaves the work area.
    /// </summary>
    private Vector3 _cameraBoxMovePositionSlerp;
    /// <summary>
    /// Gear held in grip mode; until it is dropped it is unparented and belongs to neither the
    /// strip nor the model.
    /// </summary>
    private GameObject _gripObject;
    /// <summary>
    /// Pivot the gripped gear is currently snapped onto, or null while it floats under the finger.
    /// </summary>
    private GameObject _gripPivot = null;
    /// <summary>
    /// Recent touch samples for fling speed; Update keeps at most ten, so a capacity of eleven
    /// never needs to grow.
    /// </summary>
    private List<PuzzleTouch> _touchesScroll = new List<PuzzleTouch>(11), _touchesMove = new List<PuzzleTouch>(11);
    private float _touchDuration = 0f;
    /// <summary>
    /// Bounding box of the camera box x and z positions during a press; its diagonal tells a still
    /// long press from a pan.
    /// </summary>
    private Rect _touchBound = new Rect(0f, 0f, 0f, 0f);
    /// <summary>
    /// Placed gear under a press that may be pulled back into the strip; Update clears it whenever
    /// a condition rules the pull out.
    /// </summary>
    private GameObject _pullObject;
    /// <summary>
    /// _reservedTouchPoint is the last grip touch handled, so frames with an unchanged touch skip
    /// the pivot search; _grippedTouchPoint is where the gear last snapped onto a pivot.
    /// </summary>
    private Vector2 _reservedTouchPoint = Vector2.zero, _grippedTouchPoint = Vector2.zero;
    /// <summary>
    /// Pixels a gripped gear may drift from its snap point before it leaves the pivot; Awake sets
    /// it to 5 mm of screen.
    /// </summary>
    private float _grippedTouchPointDelta = 20f;

	/// <summary>
	/// Touches starting below this fraction of the screen height, measured from the bottom, scroll
	/// the strip; dragging a gear above it lifts the gear out.
	/// </summary>
	private readonly float _scrollAreaRatio = 0.22f;
	
    #endregion

    #region DoubleTouch
    /// <summary>
    /// Time of the last tap on a strip gear; a second tap on the same gear within 0.4 seconds
    /// switches to DoubleTouchScroll.
    /// </summary>
    private float _doubleTouchTime = 0f;
    private GameObject _doubleTouchObject;
    #endregion
	
	#region stageClearGUI
	private Texture _texScoreBoard;
	private Rect _texScoreBoardRect;
	private Rect _rectMedal;
	private Texture _texClear;
    private Rect _rectClear;
	private Texture _texOpenFloorAtClear;
	private Rect _rectOpenFloorAtClear;
	private Texture _texOpenAtClear;
	private Rect _rectOpenAtClear;
	private Texture[] _texMedal = new Texture[3];
	private string[] _scoreLines = new string[4];
	/// <summary>
	/// -999 means no floor opened this play; otherwise it is the floor number whose title the clear
	/// board shows.
	/// </summary>
	private int _openNewFloorNumber = -999;
	/// <summary>
	/// Set once the clear board exit starts, so Escape or another tap cannot start it again.
	/// </summary>
	private bool _isExitingOnBoard = false;
    #endregion

    #region Timer
    private Texture _texTimeAttack;
	private Rect[] _rectTimeAttack = new Rect[4];	
    /// <summary>
    /// Last clock values turned into glyphs; -1 makes the first OnGUI call fill every slot.
    /// </summary>
    private int _lastSeconds = -1;
    private int _lastMinutes = -1;
    private int _lastHours = -1;
    #endregion

    #region GiveUp
    /// <summary>
    /// Wobble side kept between frames of AnimatePullOut; it flips when the tilt passes the gear's
    /// angle limit.
    /// </summary>
    private int _pullOutDirection = 1;

    /// <summary>
    /// Typing offset passed to the dialog font: 0 for a fresh page, 999999 when a tap comes before
    /// typing ends or after the last page.
    /// </summary>
    private int _typingOffset = 0;

    /// <summary>
    /// The door objects exist only while a pause or timeout screen is up; a non-null _doorL also
    /// hides the conversation.
    /// </summary>
    private GameObject _doorL;
	private GameObject _doorR;
	private Texture _texDoorResume, _texDoorGiveUp, _texDoorTimeout, _texDoorNextStage;
    private Rect[] _rectDoorResume = new Rect[3], _rectDoorGiveUp = new Rect[3], _rectDoorTimeout = new Rect[3], _rectDoorNextStage = new Rect[3];
    private Vector3 _doorLClosingPosition = new Vector3(0f, 0f, 5.08f);
    private Vector3 _doorLOpeningPosition = new Vector3(-3f, 0f, 5.08f);
    private Vector3 _doorRClosingPosition = new Vector3(0f, 0f, 5.08f);
    private Vector3 _doorROpeningPosition = new Vector3(3f, 0f, 5.08f);
    /// <summary>
    /// Seconds into the current door animation, capped at _doorDuration and reset to 0 before the
    /// opening starts.
    /// </summary>
    private float _doorPosition;
    /// <summary>
    /// Lights the scene eases to while the doors close; OpeningDoorsOnGUI restores the stage's own
    /// lights.
    /// </summary>
    private readonly Color _doorAmbientLight = new Color(0.43529412f, 0.44313726f, 0.47843137f);
    private readonly Color _doorMainLight = new Color(0.88235295f, 0.85490197f, 0.85490197f);
    private readonly float _doorMainLightIntensity = 0.25f;
    private readonly Color _doorReflectLight = new Color(0.39215687f, 0.43137255f, 0.9019608f);
    private readonly float _doorReflectLightIntensity = 0.25f;
    /// <summary>
    /// Set while a next-stage or give-up dialog is open so another press cannot open a second one;
    /// both dialog callbacks clear it.
    /// </summary>
    private bool _isInGiveup = false;
    #endregion
	
    #region Fireworks
    /// <summary>
    /// Fireworks prefab picked once at random from five and reused for every later burst.
    /// </summary>
    private GameObject _fireEffect;
    #endregion
    #endregion

	/// <summary>
	/// Builds the session in a fixed order: stage and stage info, reset state, scene lights and
	/// camera, board objects, scroll strip, zoom limits and referees, dashboard layout, then the
	/// opening conversation. The strip must be filled and arranged before the first offset is
	/// applied, and the conversation state set here gates the clock and input in Update.
	/// </summary>
	protected override void Awake() {
        #region Awake
        base.Awake();
        PuzzleModel model = PuzzleModel.Singleton;
        // Copies the model's current stage only when no stage was handed in, so a static Stage set
        // by a caller takes precedence.
        if (_stage == null) {
            _stage = new PuzzleStage();
            _stage.AssignFrom(model.CurrentStage);
        }
        // The fallback StageInfo stays when no entry matches; when several match, the last one
        // found wins.
        if (ReturnLevel.Equals("PuzzleManager")) { // 에디터의 Play: 스테이지 정보는 일련번호로 찾는다
            SI = new StageInfo(0, _stage.SerialNo, 1, false, false, true, 0, 0, 0);
            foreach (StageInfo[] infos in StageInfo.StageInfos) foreach (StageInfo info in infos) if (info.SerialNo == _stage.SerialNo) SI = info;
        }

        _isFirstCompleted = false;
        _isSecondCompleted = false;
        _isThirdCompleted = false;
		_isNextScene = false;
        _completeRatio = 0f;
        // The clock starts at TimeLimit; with a TimeLimit of 0 it starts at 0 and Update counts
        // up.
        _playTime = _stage.TimeLimit;
        // For example 254 dpi gives 254 / 25.4 * 5 = 50 pixels; a dpi of 0 means the device did
        // not report one, so a fixed fallback is used.
        _grippedTouchPointDelta = (Screen.dpi == 0f) ? 18.461538f : Screen.dpi / 25.4f * 5f; // 5mm 거리

        // These counters are static and would otherwise carry over from the previous session.
        _medalCount = 3u;
		_goldCount = 0u;
		_totalRanking = 0u;
		_ranking = 0u;

        #region setEnvironment
        InitializeCamera(_stage.CameraAngle);
        SetBackground(_stage.Background);
        SetAmbientLightOfScene(_stage.AmbientLight);
        SetBackgroundColorOfScene(_stage.BackgroundColor);
        SetMainLightOfScene(_stage.MainLightColor, _stage.MainLightIntensity);
        SetReflectedLightOfScene(_stage.ReflectedLightColor, _stage.ReflectedLightIntensity);
        SetCameraPosition(_stage.InitCameraPosition);
        SetCameraAngle(_stage.CameraAngle);
        #endregion
        #region GameObjects

        // Board objects come from the stage JSON unless a caller handed in a ready table.
        if (HashtableOfObjects == null) {
            model.SetJsonOfObjects(_stage.Contents);
        }
        else {
            model.SetHashtableOfObjects(HashtableOfObjects);
        }
		
        // Each gear the card level allows is removed from the model and detached before it is
        // parented here, so the board no longer holds it.
        if (JsonOfScrolls == string.Empty) { // Puzzle player
            _scrollObjects = PuzzleModel.Singleton.GetUserGearsOfObjectsByCard(_easyCardLevel);
            Debug.Log("COUNT OF NONE STATIC GEARS = " + _scrollObjects.Count);

            foreach (GameObject obj in _scrollObjects) {
                model.Player_RemoveGameObject(obj);
                obj.GetComponent<Gear>().Detach();
                obj.transform.parent = this.transform;
            }
        }
        else { // Debug Player
            // Debug player: scroll gears come from JSON and every completion flag is set, so the
            // first Update scores at once and goes to the clear steps without the camera ease.
            _scrollObjects = new List<GameObject>();
            Debug_SetJsonOfScrolls(JsonOfScrolls);

            _completeRatio = 1f;
            _isFirstCompleted = true;
            _isSecondCompleted = true;
            _isNextScene = true;
        }
        model.SetActivateLampOfObjects(true);
        // Shuffling before ArrangeScrollPosition gives a random strip order, and so random
        // ScrollPosition values, each session.
        ShuffleScrollObjects();
        model.SetAllSpringActivate(true);
        ArrangeScrollPosition();

        // The first offset is the world x of a point one screen width left of the screen, so the
        // strip starts displaced off screen; Intro then sets the target to the strip's middle, and
        // Update slides it in.
        _scrollPosition3DX = Camera.main.ScreenToWorldPoint(new Vector3(-Screen.width, Screen.height, 8f)).x;
        _scrollPosition3DLerpX = _scrollPosition3DX;

        foreach (GameObject obj in _scrollObjects) {
            InitializeUserGear(obj, _scrollPosition3DX);
            model.ChangeShadow(obj, false, model.ShowShadow);
        }

        #endregion

        int highest = model.GetHighestDepthFromAllObjects();
        _maxZoom = 70f;
        // Minimum zoom grows with the tallest stack on the board: a highest depth of 4 gives 3 * 4
        // + 6 = 18.
        _minZoom = 3f * highest + 6f; 
        // Starts zoomed out; once Intro sets _introZoomRatioDo, Update eases to _introZoomRatio.
        SetZoomRatio(75f, false);
        _introZoomRatioDo = false;
        _introZoomRatio = Mathf.Max(_minZoom, Mathf.Min(_maxZoom, _stage.InitZoomRatio));
        // The camera slerp target starts at the current position, so the camera box ease in Update
        // leaves it still.
        _cameraBoxMovePositionSlerp = _cameraBox.transform.localPosition;
        // Update averages these referees for the completion ratio; with none, the stage completes
        // only through the debug path.
        _refereeObjects.Clear();
        _refereeObjects.AddRange(model.GetRefereesFromObjects());
        Debug.Log("COUNT OF DESTINATION PIVOTS = " + _refereeObjects.Count);

        StartCoroutine(Intro(0.5f));
        #endregion

        #region dashboard
        _texDBPause = LoadTexture("Common_PauseButton");
        Texture texDBFloor = null;
        // Floors outside -1 to 8 leave the texture null, and the draw loop skips null slots.
        switch (SI.FloorNumber) {
        case -1: texDBFloor = LoadTexture("Common_FloorNumber_B1");     break;
        case  0: texDBFloor = LoadTexture("Common_FloorNumber_Lobby");  break;
        case  1: texDBFloor = LoadTexture("Common_FloorNumber_1st");    break;
        case  2: texDBFloor = LoadTexture("Common_FloorNumber_2nd");    break;
        case  3: texDBFloor = LoadTexture("Common_FloorNumber_3rd");    break;
        case  4: texDBFloor = LoadTexture("Common_FloorNumber_4th");    break;
        case  5: texDBFloor = LoadTexture("Common_FloorNumber_5th");    break;
        case  6: texDBFloor = LoadTexture("Common_FloorNumber_6th");    break;
        case  7: texDBFloor = LoadTexture("Common_FloorNumber_7th");    break;
        case  8: texDBFloor = LoadTexture("Common_FloorNumber_8th");    break;
        }
        _texDBStageNumbers = new Texture[] { texDBFloor, LoadTexture("Common_StageNumber_Bar"), null, null };
        // Stage number glyphs: one digit below 10, two digits from 10 to 98 (23 gives 2 and 3);
        // any other number leaves both slots null.
        if (SI.Number < 10) {
            _texDBStageNumbers[2] = LoadTexture("Common_StageNumber_" + SI.Number);
            _texDBStageNumbers[3] = null;
        }
        else if (SI.Number < 99) {
            _texDBStageNumbers[2] = LoadTexture("Common_StageNumber_" + (SI.Number / 10u));
            _texDBStageNumbers[3] = LoadTexture("Common_StageNumber_" + (SI.Number % 10u));
        }
        float pausePivotY = GetResolution(0.035f, 0.035f, 0.032f);
        _rectDBPause = StratchRect.LeftByFixedScale(0.012f, pausePivotY, _texDBPause);
        _rectDBStageNumbers = new Rect[4];
        float stageNumberRatioLeft = _rectDBPause.xMax / Screen.width;
        // Each glyph starts at 90% of the previous glyph's width, so neighbours overlap by 10%.
        for (int i = 0; i < _texDBStageNumbers.Length; i++) {
            if (_texDBStageNumbers[i]) {
                _rectDBStageNumbers[i] = StratchRect.Left(stageNumberRatioLeft, 0.031f, _texDBStageNumbers[i]);
                stageNumberRatioLeft = (_rectDBStageNumbers[i].xMin + (_rectDBStageNumbers[i].width * 0.9f)) / Screen.width;
            }
        }
        _htDBTexTimeLetters.Clear();
        // Glyphs are keyed by the digit's string so OnGUI can look each digit up through ToString.
        for (int i = 0; i < 10; i++) {
            _htDBTexTimeLetters.Add(i.ToString(), LoadTexture("Common_TimeNumber_" + i.ToString()));
        }
        _htDBTexTimeLetters.Add(":", LoadTexture("Common_TimeNumber_Colon"));
        // The clock starts as 0:00:00.
        _texPlayTime[0] = _htDBTexTimeLetters["0"] as Texture;
        _texPlayTime[1] = _htDBTexTimeLetters[":"] as Texture;
        _texPlayTime[2] = _htDBTexTimeLetters["0"] as Texture;
        _texPlayTime[3] = _htDBTexTimeLetters["0"] as Texture;
        _texPlayTime[4] = _htDBTexTimeLetters[":"] as Texture;
        _texPlayTime[5] = _htDBTexTimeLetters["0"] as Texture;
        _texPlayTime[6] = _htDBTexTimeLetters["0"] as Texture;
        _playTimeLeft = 0f;
        // Sums the widths of slots 1 to 6; for example, a sum of 200 on a GUI width of 640 scales
        // to 180 and gives a left ratio of (640 - 180) * 0.5 / 640 = 0.359375.
        for (int i = 1; i < _texPlayTime.Length; i++) {
            _playTimeLeft += _texPlayTime[i].width;
        }
        // 포멧 형식에 사용된 텍스쳐 폭 길이에 0.9f 을 곱해서, 각 텍스쳐 폭에 0.1f 공백을 만든다.
        _playTimeLeft *= 0.9f; 
        // 그리고, (최대 길이 - 내 문자열 길이 / 2) / 최대 길이 하면 정 중앙에 나온다.
        _playTimeLeft = (PuzzleModel.GUIResolution.x - _playTimeLeft) * 0.5f / PuzzleModel.GUIResolution.x; 

        // Lays out all seven slots from the centred start with the same 10% overlap as the stage
        // number.
        stageNumberRatioLeft = _playTimeLeft;
        for (int i = 0; i < _texPlayTime.Length; i++) {
            _rectPlayTime[i] = StratchRect.Left(stageNumberRatioLeft, 0.031f, _texPlayTime[i]);
            stageNumberRatioLeft = (_rectPlayTime[i].xMin + (_rectPlayTime[i].width * 0.9f)) / Screen.width;
        }
        // Centres are stored rather than rects because OnGUI swaps in glyphs of other widths and
        // recentres them on these points.
        for (int i = 0; i < _texPlayTime.Length; i++) {
            Vector2 v = _rectPlayTime[i].center;
            _v2PlayTime[i] = new Vector2(v.x / Screen.width, v.y / Screen.height);
        }
        _texDBGear = LoadTexture("Common_RollingGear");
        _texDBDots = LoadTexture("Common_MeterFlag");
        float rightRatio = 0.982f;
        _rectDBDots = StratchRect.Right(rightRatio, 0.027f, _texDBDots);
        // GetResolution picks one of three values by GUI resolution; the progress gear travels
        // between these two x ratios.
        _startCompleteRatioX = GetResolution(rightRatio - 0.211f, rightRatio - 0.201f, rightRatio - 0.211f);
        _endCompleteRatioX = GetResolution(rightRatio - 0.023f, rightRatio - 0.021f, rightRatio - 0.024f);
        _completeRatioY = GetResolution(0.036f, 0.036f, 0.034f);
        _rectDBGear = StratchRect.CenterByFixedScale(_startCompleteRatioX, _completeRatioY, _texDBGear);
        _completeGearAngle = 0f;
        #endregion
        // Dialog font with typing turned on; its leading is 0.4 of the font size, scaled from GUI
        // to screen pixels.
        _dialogFont = new BMFont(base.gameObject, PuzzleModel.Language(), PuzzleModel.GUIResolutionString);
        _dialogFont.IsTyping = true;
        _dialogFont.Leading = Mathf.RoundToInt(0.4f * PuzzleModel.GUIResolution.y / Screen.height * _dialogFont.FontSize);
        // The opening conversation is keyed by the serial number plus "-0"; without one the
        // conversation counts as finished, so the clock and input start at once.
        Conversation firstConversation = DialogManager.GetConversation(_stage.SerialNo + "-0");
		if (firstConversation != null) {
            _dialogFrame = LoadTexture("Common_TalkBox");
			_dialogFrameRect = StratchRect.Bottom(0.5f, 1f, _dialogFrame);
			// Splits the conversation into pages that fit the talk box; the next-page cursor loads
			// only when there is more than one page.
			_conversation = _dialogFont.SplitSentence(0.065f, 0.82f, 0.95f, 0.18f, firstConversation);
			_isFinishedConversation = false;
			if (1 < _conversation.Count) {
	            _dialogNextIcon = LoadTexture("Common_TalkBoxCursor");
				_dialogNextIconRect = GetResolution(StratchRect.Center(0.5f, 0.98f, _dialogNextIcon), StratchRect.Center(0.5f, 0.98f, _dialogNextIcon), StratchRect.Center(0.5f, 0.98f, _dialogNextIcon));
			}
		}
		else {
			_isFinishedConversation = true;
		}

        // Looked up once here for the pause doors and MoveNextStage.
        _nextSI = SI.Next();
        OS.LogEvent("PlayStart", "StageNo", SI.FloorName() + "-" + SI.Number);
    }

    /// <summary>
    /// Strip length as the sum of centre-to-centre distances between neighbours: each pair adds
    /// both scaled radii plus UserGap. Radii 2 and 3 give 3 * 0.37 + 0.1 + 2 * 0.37 = 1.95. An
    /// empty or single-gear strip gives 0.
    /// </summary>
    private float GetScrollWidth() {
        float result = 0f;
        Gear beforeGear = null;
        foreach (GameObject obj in _scrollObjects) {
            Gear gear = obj.GetComponent<Gear>();
            if (beforeGear) {
                result += (gear.MaxRadius() * UserScale + UserGap) + (beforeGear.MaxRadius() * UserScale);
            }
            beforeGear = gear;
        }
        return result;
    }
    /// <summary>
    /// Gives each strip gear its distance from the first gear using the same step as
    /// GetScrollWidth, so the first gear sits at 0 and the last at _scrollWidth.
    /// </summary>
    private void ArrangeScrollPosition() {
        _scrollWidth = GetScrollWidth();
        Gear beforeGear = null;
        float nextPosition = 0f;
        foreach (GameObject obj in _scrollObjects) {
            Gear gear = obj.GetComponent<Gear>();
            if (beforeGear) {
                nextPosition += (gear.MaxRadius() * UserScale + UserGap) + (beforeGear.MaxRadius() * UserScale);
            }
            gear.ScrollPosition = nextPosition;
            beforeGear = gear;
        }
    }

    /// <summary>
    /// After the delay, the strip target becomes the strip's middle, so the strip centres on x 0,
    /// and the ease toward _introZoomRatio is switched on.
    /// </summary>
    private IEnumerator Intro(float delaySecond) {
        yield return new WaitForSeconds(delaySecond);
		_scrollPosition3DLerpX = _scrollWidth / 2f;
        _introUserGearDo = true;
        _introZoomRatioDo = true;
    }
    /// <summary>
    /// Places a strip gear and gives it the strip pose: tilted -25 degrees about x, with its own
    /// Rotation turned about an axis leaning by the same angle, at UserScale. With slerpMode the
    /// pose is stored as targets in the Slerp fields instead of being applied now.
    /// </summary>
    private void InitializeUserGear(GameObject obj, float offset, bool slerpMode = false) {
        LocateUserGear(obj, offset, slerpMode);
        Gear gear = obj.GetComponent<Gear>();
        Quaternion after = Quaternion.Euler(
            (Quaternion.AngleAxis(-25f, new Vector3(1f, 0f, 0f)).eulerAngles +
             Quaternion.AngleAxis(gear.Rotation, new Vector3(0f, 1f, Mathf.Tan(-25 * Mathf.Deg2Rad))).eulerAngles));
        if (!slerpMode) {
            gear.LocalRotation3D = after;
            gear.LocalScale3D = new Vector3(UserScale, UserScale, UserScale);
        }
        else {
            gear.LocalRotation3DSlerp = after;
            gear.LocalScale3DSlerp = new Vector3(UserScale, UserScale, UserScale);
        }
    }
    /// <summary>
    /// Positions a strip gear on a curve around the offset: x is ScrollPosition minus offset, and
    /// the squared x bends it down and toward the camera, more sharply in portrait (0.045) than
    /// landscape (0.018). In portrait at x 2, curvedZ is 4 * 0.045 = 0.18, giving y -3.3 - 0.15 =
    /// -3.45 and z 7.4 - 0.18 = 7.22; the gear at x 0 sits at the crest.
    /// </summary>
    private void LocateUserGear(GameObject obj, float offset, bool slerpMode = false) {
        Gear gear = obj.GetComponent<Gear>();
        if (Screen.width < Screen.height) {
            float curvedZ = (gear.ScrollPosition - offset) * (gear.ScrollPosition - offset) * 0.045f;
            if (!slerpMode) gear.LocalPosition3D = new Vector3(gear.ScrollPosition - offset, -3.3f - curvedZ * 0.833f, 7.4f - curvedZ);
            else gear.LocalPosition3DSlerp = new Vector3(gear.ScrollPosition - offset, -3.3f - curvedZ * 0.833f, 7.4f - curvedZ);
        }
        else {
            float curvedZ = (gear.ScrollPosition - offset) * (gear.ScrollPosition - offset) * 0.018f;
            if (!slerpMode) gear.LocalPosition3D = new Vector3(gear.ScrollPosition - offset, -3.3f - curvedZ * 0.833f, 8f - curvedZ);
            else gear.LocalPosition3DSlerp = new Vector3(gear.ScrollPosition - offset, -3.3f - curvedZ * 0.833f, 8f - curvedZ);
        }
    }
    /// <summary>
    /// Rebuilds strip positions after a gear is added or removed, keeping the view at the same
    /// fraction along the strip: an offset of 3 on a width of 6 is ratio 0.5, and on a new width of
    /// 4 becomes 2. A stored width of 0 means at most one gear before, so the view centres; with
    /// one gear or none the offset is 0.
    /// </summary>
    private void RearrangeAllUserGears(bool isSlerp) {
        if (1 < _scrollObjects.Count) {
            float ratio;
            if (_scrollWidth == 0) {
                _scrollWidth = GetScrollWidth();
                ratio = 0.5f;
            }
            else ratio = _scrollPosition3DX / _scrollWidth;
            ArrangeScrollPosition();
            _scrollPosition3DX = _scrollWidth * ratio;
            // Target and offset are made equal so the rearranged strip does not drift under the
            // scroll ease.
            _scrollPosition3DLerpX = _scrollPosition3DX;
        }
        else {
            ArrangeScrollPosition();
            _scrollPosition3DX = 0f;
            _scrollPosition3DLerpX = 0f;
        }

        // Every gear gets the new pose; with isSlerp the gears are flagged so the LerpLock states
        // in Update wait for them.
        foreach (GameObject obj in _scrollObjects) {
            InitializeUserGear(obj, _scrollPosition3DX, isSlerp);
            obj.GetComponent<Gear>().IsSlerpMode = isSlerp;
        }
    }
    /// <summary>
    /// Puts a gear back into the strip next to its nearest strip gear: before it when the gear lies
    /// further left, after it otherwise; an empty strip simply takes it. Callers parent the gear to
    /// this object first, so both local positions share one space.
    /// </summary>
    private void InsertUserGearNearly(GameObject insertObj) {
        GameObject target = null;
        foreach (GameObject obj in _scrollObjects) {
            if (!target) {
                target = obj;
                continue;
            }
            float distanceToObj = Vector3.Distance(insertObj.transform.localPosition, obj.transform.localPosition);
            float distanceToTarget = Vector3.Distance(insertObj.transform.localPosition, target.transform.localPosition);
            if (distanceToObj < distanceToTarget) target = obj;
        }
        if (target) {
            if (insertObj.transform.localPosition.x < target.transform.localPosition.x) _scrollObjects.Insert(Mathf.Max(0, _scrollObjects.IndexOf(target)), insertObj);
            else _scrollObjects.Insert(_scrollObjects.IndexOf(target) + 1, insertObj);
        }
        else _scrollObjects.Add(insertObj);
    }

    /// <summary>
    /// Runs each frame after scoring until _isNextScene: eases camera rotation to identity,
    /// position toward the stage start and zoom toward _introZoomRatio. It finishes when each
    /// position axis is within 0.4 of the start and the zoom is within 0.4 of the stage's
    /// InitZoomRatio.
    /// </summary>
    private void StageCompleted() {
        _cameraBox.transform.localRotation = Quaternion.Lerp(_cameraBox.transform.localRotation, Quaternion.identity, Time.deltaTime * 8f);
        _cameraBox.transform.localPosition = Vector3.Lerp(_cameraBox.transform.localPosition, _stage.InitCameraPosition, Time.deltaTime * 1f);
        float smoothZoomRatio = Mathf.Lerp(GetZoomRatio(), _introZoomRatio, Time.deltaTime * 2f);
        SetZoomRatio(smoothZoomRatio, false);
        if ((Mathf.Abs(_cameraBox.transform.localPosition.x - _stage.InitCameraPosition.x) < 0.4f) &&
            (Mathf.Abs(_cameraBox.transform.localPosition.y - _stage.InitCameraPosition.y) < 0.4f) &&
            (Mathf.Abs(_cameraBox.transform.localPosition.z - _stage.InitCameraPosition.z) < 0.4f &&
            (Mathf.Abs(smoothZoomRatio - _stage.InitZoomRatio) < 0.4f))) {
            // Syncs the camera slerp target so the camera box stays where this ease left it.
            _cameraBoxMovePositionSlerp = _cameraBox.transform.localPosition;
            _isNextScene = true;
        }
    }
    /// <summary>
    /// Snaps each gear still in slerp mode to its Slerp targets and clears the mode, so a new touch
    /// acts on settled positions.
    /// </summary>
    private void ApplySlerpObjectToObject() {
        foreach (GameObject obj in _scrollObjects) {
            Gear gear = obj.GetComponent<Gear>();
            if (gear.IsSlerpMode) {
                gear.LocalPosition3D = gear.LocalPosition3DSlerp;
                gear.LocalRotation3D = gear.LocalRotation3DSlerp;
                gear.LocalScale3D = gear.LocalScale3DSlerp;
                gear.IsSlerpMode = false;
            }
        }
    }
    
    /// <summary>
    /// Clears the model's objects before loading ReturnLevel, after delaySecond.
    /// </summary>
    private IEnumerator ExitToScene(float delaySecond) {
        yield return new WaitForSeconds(delaySecond);
        PuzzleModel.Singleton.RemoveAllObjects();
        LoadScene(ReturnLevel, .7f);
    }

    /// <summary>
    /// Freezes the board and starts the closing doors; Update returns early in ClosingAtPause, and
    /// the resume button turns the same three groups back on.
    /// </summary>
    private void PushPause() {
        PuzzleModel model = PuzzleModel.Singleton;
        _touchMode = TouchMode.ClosingAtPause;
        model.Player_SetActivateAllSprings(false);
        model.Player_SetActivateAllReferees(false);
        model.Player_SetActivateAllAnimations(false);
    }

    /// <summary>
    /// Per-frame state machine. Door states return at once, leaving only OnGUI running. Otherwise
    /// it handles Escape, updates completion and the clock, runs the one-time completion work,
    /// checks timeout, handles touches by mode, and finally eases the strip offset and camera box
    /// toward their targets.
    /// </summary>
    protected override void Update() {
        base.Update();
        // Counted before the state switch, so it keeps running while paused.
        _purePlayTime += Time.deltaTime;
        PuzzleModel model = PuzzleModel.Singleton;
        int touchCount = BaseMenu.GetTouchCount();

		#region TouchEvent
        switch (_touchMode) {
        case TouchMode.ClosingAtPause: 
        case TouchMode.OpeningAtPause: 
        case TouchMode.Exiting: 
        case TouchMode.ClosingAtTimeout: {
            return;
        }
        default: {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                if (_isThirdCompleted) { // Exit On Clear Board
                    if (!_isExitingOnBoard) ExitOnClearBoard();
                }
        		else {
        			// While completion is in progress Escape does nothing; on the clear board it
        			// falls through, and the completion branch returns.
        			if (_isFirstCompleted || _isSecondCompleted) return;
        			PushPause();
        			return;
        		}
            }

            if (!_isFirstCompleted && 0 < _refereeObjects.Count) { /// InGame Logic
                // The ratio is the mean of all referee ratios (1, 0.5 and 0 give 0.5); the stage
                // completes only when every referee reports IsCompleted.
                bool isCompletedAll = true;
                float sumRatio = 0f;
                foreach (IReferee referee in _refereeObjects) {
                    if (!referee.IsCompleted()) isCompletedAll = false;
                    sumRatio += referee.GetCompleteRatio();
                }
                _completeRatio = sumRatio / _refereeObjects.Count;

                // The clock runs only after the conversation; before that it is held at 0 for
                // untimed stages and at TimeLimit for timed ones, and a timed clock stops at 0.
                if (_isFinishedConversation) {
                    if (_stage.TimeLimit == 0f) _playTime += Time.deltaTime;
                    else {
                        _playTime -= Time.deltaTime;
                        _playTime = Mathf.Max(_playTime, 0f);
                    }
                }
                else if (_stage.TimeLimit == 0f) _playTime = 0f;
                else _playTime = _stage.TimeLimit;

                if (isCompletedAll) _isFirstCompleted = true;
            }

            if (_isFirstCompleted) {
                if (!_isSecondCompleted) { /// Completed
                    // One-time completion work: stops the pull sound, clears the low-time alert,
                    // and plays the clear sound only when the stage has no beat cycle.
                    if (_pullObject && _pullObject.audio && _pullObject.audio.isPlaying) _pullObject.audio.Stop();
                    if (IsAlertState()) ToggleAlertLightOfScene();
                    if (_stage.BeatCycle == 0f) {
                        audio.clip = AudioClipStageClear;
                        audio.loop = false;
                        audio.Play();
                    }
                    
                    #region Fireworks
                    // Starts a chain of bursts that keeps rescheduling itself.
                    StartCoroutine(DoFireworksEffect(0.3f));
                    #endregion
                    #region Calc score
					// Both branches yield elapsed time: untimed clocks count up, timed clocks
					// count down from TimeLimit.
					float remainTime;
					if (_stage.TimeLimit == 0f) {
						remainTime = _playTime;
					}
					else {
						remainTime = Mathf.Max(0f, _stage.TimeLimit - _playTime);
					}
                    // Score = max(59, (1200 - elapsed) / 1200 * 500 - 33 per gear left in the
                    // strip) * (Level * 2.5 + 1). With 120 seconds, 2 gears left and Level 2: 450
                    // - 66 = 384, times 6 gives 2304; card level 1 turns it into 1843 and card
                    // level 2 into 230.
                    _score = (uint)Mathf.RoundToInt(Mathf.Max(59, (1200f - remainTime) / 1200f * 500f - (_scrollObjects.Count * 33)) 
                        * (_stage.Level * 2.5f + 1f));
                    _score = (uint)Mathf.Max(1, _score);
					if (_easyCardLevel == 1u) {
                        _score = (uint)Mathf.RoundToInt(0.8f * _score);
					}
					else if (_easyCardLevel == 2u) {
                        _score = (uint)Mathf.RoundToInt(0.1f * _score);
					}
					
					Debug.Log("SCORE = " + _score + ", TIME = " + _playTime + ", REMAIN OBJECT = " + _scrollObjects.Count);
                    #endregion
                    #region Client Data
                    // Records are kept only for stages whose serial number is not blank.
                    if (!_stage.SerialNo.Trim().Equals(string.Empty)) {
                        #region Client Record
                        ClientScore client = new ClientScore();
                        // The saved record is replaced when there is none or the new score ties or
                        // beats it; _lastScore keeps the old best for the clear board.
                        bool existPreviousRecord = client.LoadFromFileBySerialNo(_stage.SerialNo, model.ClientSlotNo);
                        _lastScore = (existPreviousRecord) ? client.Score : 0u;
                        Debug.Log("이전기록 = " + _lastScore + ", 새기록=" + _score);
                        if (!existPreviousRecord || (existPreviousRecord && client.Score <= _score)) {
                            client.ClientUserNo = model.ClientUser.ClientUserNo;
                            client.SerialNo = _stage.SerialNo;
                            client.PlayTime = _playTime;
                            client.Score = _score;
                            client.ModifiedTime = DateTime.UtcNow;
                            client.SaveToFileBySerialNo(client.SerialNo, model.ClientSlotNo);
                            Debug.Log("WRITE RESULT TO DISK.");
                        }
                        #endregion
                        #region Client Gold
                        // The stored stage score is the better of the old and new scores, so the
                        // total never drops after a weaker replay.
                        model.ClientData.SetStageScore(_stage.SerialNo, (uint)Mathf.Max((int)_lastScore, (int)_score));
                        uint gameTotalScore = model.ClientData.GetTotalStageScore();
                        client.TotalScore = gameTotalScore;
                        // Medal counts 3 and 2 map to 300 and 200 gold; any other count maps to
                        // 100.
                        _medalCount = (uint)SI.KindOfMedal(_score);
                        switch (_medalCount) {
                        case 3: _goldCount = 300u; break;
                        case 2: _goldCount = 200u; break;
                        default: _goldCount = 100u; break;
						}
						uint prevGold = 0u, prevGear = 0u;
                        model.ClientData.GetStageGolds(_stage.SerialNo, out prevGold);
                        model.ClientData.GetStageGears(_stage.SerialNo, out prevGear);
                        // Gold is paid only up to the medal's value: a stage that paid 100 before
                        // and now earns 300 adds 200, and a replay with a lower medal adds
                        // nothing.
                        if (prevGold < _goldCount) {
							model.ClientData.SetStageGolds(_stage.SerialNo, _goldCount);
                            _gainGoldCount = _goldCount - prevGold;
							model.ClientData.Gold += _gainGoldCount;
                        }
                        #endregion
                        #region OnlineRecord
                        #region Send Record To Network Server
                        client.IsHallOfFame = StageInfo.IsHallOfFame();
                        // Only known users are sent; the reply fills the static rankings, which
                        // the clear board shows once they arrive.
                        if (0u < client.ClientUserNo) {
                            StartCoroutine(
                                client.QueryToServer("SaveClientScore", "SEND RECORD TO SERVER.", delegate(PuzzleObject thisObj) {
                                        ClientScore savedClient = thisObj as ClientScore;
                                        _totalRanking = savedClient.TotalRanking;
                                        _ranking = savedClient.Ranking;
                                        Debug.Log("TotalRanking = " + savedClient.TotalRanking + ", TotalScore = " + savedClient.TotalScore + ", Ranking=" + savedClient.Ranking);
                                    }, null)
                                );
                        }
                        #endregion
                        #endregion
                        #region Floor Open
                        // Floor unlocking: a lobby clear marks a stage as paid, and clearing floor
                        // 0 to 7 completely grants the next floor, marks a stage as paid and
                        // records the floor for the clear board.
                        int floor = SI.FloorNumber;
                        if (floor == 0 && !SI.IsLastStage)
                            PuzzleModel.Singleton.ClientData.SetPaidStage(StageInfo.StageInfos[floor + 1][SI.Number + 1 - 1].SerialNo);

                        if (0 <= floor && floor <= 7 && 
                            !model.ClientData.GetFloorPermission(floor + 1) && model.ClientData.IsCompletedFloor(floor)) {
                            PuzzleModel.Singleton.ClientData.SetFloorPermission(floor + 1, true);
                            PuzzleModel.Singleton.ClientData.SetPaidStage(StageInfo.StageInfos[floor + 1 + 1][0].SerialNo);
                            if (!ReturnLevel.Equals("PuzzleManager")) ReturnLevel = "SelectStageMenu"; // openNewFloor!! (에디터의 Play는 에디터로 돌아간다)
                            _openNewFloorNumber = floor + 1;
                        }
                        #endregion

                        ClearMyCTS();

                        // Client data is saved once, after all score, gold and floor changes.
                        model.SaveToFileForClientData();
                    }
                    #endregion
                    #region Debug Section
                    if (_doSendDebugRecord) {
                        Debug_SendPuzzleResult();
                    }
                    #endregion
					// Marks the one-time work done, so later frames only run the camera ease and
					// the clear steps.
					_isSecondCompleted = true;
				} //if(!_isSecondCompleted)
                // Each frame eases the camera home; once it arrives, the one-time clear steps
                // below run.
                if (!_isNextScene) StageCompleted();
                else if (!_isThirdCompleted) {
                    Debug.Log("COMPLETE STAGE");
                    // Rating prompt for these three stages only: it shows when none of them has a
                    // stored yes and this stage has no stored answer, so each stage asks at most
                    // once and a yes ends all prompts.
                    if ("01-03" == SI.SerialNo || "02-00" == SI.SerialNo || "03-00" == SI.SerialNo) {
                        string[] luckyStages = new string[] { "01-03", "02-00", "03-00" };
                        bool luckyFlag = true;
                        foreach (string luckyStage in luckyStages) {
                            if (PuzzleModel.Singleton.ClientData.HasUsedRateStage(luckyStage)) {
                                if (PuzzleModel.Singleton.ClientData.GetUsedRateStage(luckyStage) || luckyStage == SI.SerialNo) {
                                    luckyFlag = false;
                                    break;
                                }
                            }
                        }
                        if (luckyFlag) {
                            OS.ShowDialog(DialogManager.GetSentence("RATE_TITLE"), DialogManager.GetSentence("RATE_DESC"),
                                DialogManager.GetSentence("RATE_YES"), DialogManager.GetSentence("RATE_NO"), base.gameObject, "PostRate");
                        }
                    }
                    
                    OS.LogEvent("PlaySuccess", "StageNo", SI.FloorName() + "-" + SI.Number);
					_isThirdCompleted = true;
                }
                // Once completed, no touch is handled.
                return;
            } // Completed
            else {
                // Timed stages switch on the alert light under 10 seconds; at 0 they start the
                // timeout doors, point the exit at the stage menu unless launched from the editor,
                // and leave after 3 seconds. ClosingAtTimeout makes later frames return early, so
                // this runs once.
                if (0f < _stage.TimeLimit) { // TimeFlow
                    if (_playTime < 10f && !IsAlertState()) ToggleAlertLightOfScene();
                    if (_playTime <= 0f) {
                        if (IsAlertState()) ToggleAlertLightOfScene();
                        _touchMode = TouchMode.ClosingAtTimeout;
                        if (!ReturnLevel.Equals("PuzzleManager"))
                            ReturnLevel = "SelectStageMenu";
                        StartCoroutine(ExitToScene(3f));
                        return;
                    }
                } // TimeFlow
            } // Try Completed
			// Intro zoom: once the conversation is over, any touch, wheel movement or right or
			// middle click jumps to the target; otherwise the zoom eases there, and the flag
			// clears within 0.001.
			if (_introZoomRatioDo) {
				if (_isFinishedConversation) {
                    if (0 < touchCount || Input.GetAxis("Mouse ScrollWheel") > 0f || Input.GetAxis("Mouse ScrollWheel") < 0f || Input.GetMouseButtonDown(2) || Input.GetMouseButtonDown(1)) {
                        SetZoomRatio(_introZoomRatio);
                    }
                }
				if (0.001f < Mathf.Abs(GetZoomRatio() - _introZoomRatio)) SetZoomRatio(Mathf.Lerp(GetZoomRatio(), _introZoomRatio, Time.deltaTime * 2f), false);
				else _introZoomRatioDo = false;
                // Keeps the camera slerp target on the camera so the camera box ease does not pull
                // against the zoom.
                _cameraBoxMovePositionSlerp = _cameraBox.transform.localPosition;
			}
			#region LerpLockNoTouch
            // Waits for rearranged strip gears to settle: with no touch it returns until no gear
            // is in slerp mode and then goes Idle, and a new touch in LerpLock snaps them instead.
            // LerpLockNoTouch, set by a pull out, ignores a held single finger.
            if (_touchMode == TouchMode.LerpLock || _touchMode == TouchMode.LerpLockNoTouch) {
                if (touchCount == 0) {
                    foreach (GameObject obj in _scrollObjects) {
                        if (obj.GetComponent<Gear>().IsSlerpMode) {
                            return;
                        }
                    }
                    _touchMode = TouchMode.Idle;
                }
                else if (_touchMode == TouchMode.LerpLock) {
                    ApplySlerpObjectToObject();
                    _touchMode = TouchMode.Idle;
                }
            }
            #endregion
            #region DoubleTouchScroll
            // Resets the double-tap timer so the next tap starts a new pair, and returns to Idle.
            if (_touchMode == TouchMode.DoubleTouchScroll) {
                Debug.Log("DOUBLE TOUCH OBJ = " + _doubleTouchObject);
                _doubleTouchTime = 0f;
                _touchMode = TouchMode.Idle;
            }
            #endregion
            #region Grip Mode
            // Grip mode: one finger drags the gear, snapping it onto a pivot under the finger or
            // letting it float; lifting the finger drops it.
            if (_gripObject && (_touchMode == TouchMode.Grip)) {
                if (touchCount == 1) {
                    Vector2 v2 = BaseMenu.GetTouchPosition(0);
                    // Frames where the touch has not moved skip the search.
                    if (v2 != _reservedTouchPoint) {
                        _reservedTouchPoint = v2;
                        
                        // Projects the touch to a world point 6 units from the camera, pushes it
                        // 0.5 deeper, and projects it back to find the pivot under that point.
                        Vector3 worldPoint = Camera.main.ScreenToWorldPoint(new Vector3(v2.x, v2.y, 6f));
                        worldPoint.z += 0.5f;
                        Vector3 screenPoint = Camera.main.WorldToScreenPoint(worldPoint);
                        GameObject pivotObject = model.Player_GetPivotFromScreenPoint(screenPoint);
                        Gear gripGear = _gripObject.GetComponent<Gear>();
                        if (pivotObject) {
                            // Snaps onto the first insertable position only when the pivot
                            // changed, so a still finger does not keep re-snapping.
                            Vector3[] insertPositions = model.Player_GetInsertableDepthFrom(pivotObject, _gripObject);
                            if(0 < insertPositions.Length) {
                                if (_gripPivot != pivotObject) {
                                    _grippedTouchPoint = v2;
                                    gripGear.LocalPosition3D = insertPositions[0];
                                    gripGear.LocalRotation3D = Quaternion.identity;
                                    gripGear.Rotation = gripGear.Rotation;
                                    gripGear.LocalScale3D = Vector3.one;

                                    // Depth is the height over the layer gap, rounded, so a y of
                                    // two gaps gives depth 2.
                                    gripGear.Depth = Mathf.RoundToInt(insertPositions[0].y / Part.DepthGap);
                                    if (gripGear is BeatGear) {
                                        (gripGear as BeatGear).InitialBeat();
                                    }
                                    if (_gripObject.audio) {
                                        _gripObject.audio.clip = gripGear.AudioClips[0];
                                        _gripObject.audio.volume = 1f;
                                        _gripObject.audio.loop = false;
                                        _gripObject.audio.Play();
                                    }

                                    Vector2 gripVector2 = new Vector2(insertPositions[0].x, insertPositions[0].z);
                                    // For each layer part of the gripped gear, meshes it with
                                    // matching parts of nearby board gears on that layer: their
                                    // root spring is stopped, and Spring.TickCounter is raised
                                    // before each tooth fit.
                                    for (int j = 0; j < gripGear.GearParts.Length; j++) {
                                        GearPart gearPart = gripGear.GearParts[j];
                                        GearPart[] targetArrayGearParts = model.Player_GetGearPartsFromRadius(gripVector2, gripGear.Depth + j, gearPart.RadiusOuter);
                                        foreach (GearPart targetGearPart in targetArrayGearParts) {
                                            if (gearPart.IsFamily(targetGearPart)) {
                                                model.Player_SetActivateRootSpring(targetGearPart.ParentGear.gameObject, false);
                                                Spring.TickCounter++;
                                                targetGearPart.FitTeethFromRecursively(gearPart);
                                            }
                                        }
                                    }
                                }
                            }
                            else { 
                                pivotObject = null; 
                            }
                        }
                        // Within _grippedTouchPointDelta pixels of the snap point the gear stays
                        // on its pivot even when the search misses, which stops it flickering at a
                        // pivot's edge.
                        if (!pivotObject && (_gripPivot && Vector2.Distance(v2, _grippedTouchPoint) <= _grippedTouchPointDelta)) {
                            pivotObject = _gripPivot;
                        }
                        // With no pivot the gear floats at the world touch point at MoveScale;
                        // leaving a pivot turns all springs back on.
                        if (!pivotObject) {
                            gripGear.LocalRotation3D = Quaternion.identity;
                            gripGear.LocalPosition3D = worldPoint;
                            gripGear.LocalScale3D = new Vector3(MoveScale, MoveScale, MoveScale);
                            #region Stop Bubble ticks
                            if (_gripPivot != pivotObject) model.Player_SetActivateAllSprings(true);
                            #endregion
                        }
                        _gripPivot = pivotObject;
                    }
                }
                else {
                    if (!_gripPivot) { // 찾을 수 없으면
                        // Dropped without a pivot: the gear goes back into the strip near where it
                        // was released, with a slerped rearrange and LerpLock until it settles.
                        model.ChangeShadow(_gripObject, false, model.ShowShadow);
                        _gripObject.transform.parent = this.transform;
                        this.InsertUserGearNearly(_gripObject);
                        this.RearrangeAllUserGears(true);
                        _gripObject = null;
						_touchMode = TouchMode.LerpLock;
					}
                    else { 
                        // Dropped on a pivot: the gear joins the model and relations are
                        // recomputed, then teeth are aligned; a part with one neighbour aligns
                        // itself to it, otherwise each neighbour is aligned to the part.
                        model.Player_SetActivateAllSprings(true);
                        model.Player_AddGameObject(_gripObject);
                        model.CalcRelationShipOfGears();

                        Gear gripGear = _gripObject.GetComponent<Gear>();
                        foreach (GearPart gearPart in gripGear.GearParts) {
                            if (gearPart.Nexts.Count == 1) {
                                Spring.TickCounter++;
                                gearPart.FitTeethFromRecursively(gearPart.Nexts[0]);
                            }
                            else {
                                foreach (GearPart nextGearPart in gearPart.Nexts) {
                                    Spring.TickCounter++;
                                    nextGearPart.FitTeethFromRecursively(gearPart);
                                }
                            }
                        }
                        // Plays a glyph effect at the placed position.
                        GameObject glyphPrefab = Resources.Load("Prefabs/Effect/BlessedGlyph", typeof(GameObject)) as GameObject;
                        UnityEngine.Object.Instantiate(glyphPrefab, gripGear.LocalPosition3D, Quaternion.identity);
                        _gripObject = null;
						_gripPivot = null;
						_touchMode = TouchMode.Idle;
					}
                }
            }
            #endregion
            #region Scroll or Move Mode
            else {
				// One finger in Idle, Scroll or Move either scrolls the strip or pans the camera;
				// the pause hotspot and pulling out placed gears also start here.
				if (touchCount == 1 && 
				    (_touchMode == TouchMode.Idle || _touchMode == TouchMode.Scroll || _touchMode == TouchMode.Move)) {
					Vector2 v2 = BaseMenu.GetTouchPosition(0);
                    // Scrolling needs strip gears and a finished conversation, and either a touch
                    // starting in the strip area while Idle or a scroll already under way; touch y
                    // counts from the screen bottom.
                    if (0 < _scrollObjects.Count && _isFinishedConversation &&
						((v2.y / Screen.height < _scrollAreaRatio && _touchMode == TouchMode.Idle) || _touchMode == TouchMode.Scroll)) {
	                    #region Scroll Mode
	                    // Settles any slerping gears before the touch moves them.
	                    ApplySlerpObjectToObject();
	                    Vector3 v3 = Camera.main.ScreenToWorldPoint(new Vector3(v2.x, v2.y, 8f));

	                    // First scroll frame: stops the intro ease, records the start, and finds
	                    // the strip gear whose scaled radius spans the touch x.
	                    if (_touchMode != TouchMode.Scroll) {
	                        _introUserGearDo = false; 

	                        _touchMode = TouchMode.Scroll;
	                        _scrollMouseTouchPosition3D = v3;
	                        _scrollPosition3DLerpX = _scrollPosition3DX;
	                        _touchesScroll.Clear();
	                        _touchesScroll.Add(new PuzzleTouch(v3, 0f));

                            _scrollMouseTouchGameObject = null;
	                        foreach (GameObject obj in _scrollObjects) {
	                            Gear gear = obj.GetComponent<Gear>();
                                if ((obj.transform.position.x - ((gear.MaxRadius() * UserScale)) < v3.x) && 
                                    (v3.x < (obj.transform.position.x + (gear.MaxRadius() * UserScale)))) { 
	                                _scrollMouseTouchGameObject = obj;
	                                break;
	                            }
	                        }
                            // A second tap on the same gear within 0.4 seconds switches to
                            // DoubleTouchScroll; a later tap restarts the window.
                            if (_scrollMouseTouchGameObject) {
                                if (0.4f < Time.time - _doubleTouchTime) {
                                    _doubleTouchTime = Time.time;
                                    _doubleTouchObject = _scrollMouseTouchGameObject;
                                }
                                else if (_doubleTouchObject == _scrollMouseTouchGameObject) {
                                    _touchMode = TouchMode.DoubleTouchScroll;
                                }
                            }
	                    }
	                    else {
	                        // Moving the finger right lowers the offset by the same world
	                        // distance, so the strip follows the finger.
	                        float scrollDelta = _scrollMouseTouchPosition3D.x - v3.x;
	                        _scrollMouseTouchPosition3D = v3;
	                        _scrollPosition3DX += scrollDelta;
	                        _scrollPosition3DLerpX = _scrollPosition3DX;
	                        foreach (GameObject obj in _scrollObjects) {
	                            LocateUserGear(obj, _scrollPosition3DX);
	                        }
	                        // Keeps the last ten samples for the fling on release.
	                        while (10 <= _touchesScroll.Count) {
	                            _touchesScroll.RemoveAt(0);
	                        }
	                        _touchesScroll.Add(new PuzzleTouch(v3, Time.deltaTime));
	                        #region 밀어서 그립으로!!
                            // Dragging the touched gear above the strip area lifts it out: it
                            // leaves the strip, the others close the gap, and it becomes the
                            // unparented grip object with its shadow on.
                            if (_scrollMouseTouchGameObject && _scrollAreaRatio <= v2.y / Screen.height) {
	                            _scrollObjects.Remove(_scrollMouseTouchGameObject);
	                            this.RearrangeAllUserGears(true);

	                            _gripObject = _scrollMouseTouchGameObject;
	                            model.ChangeShadow(_gripObject, model.ShowShadow, model.ShowShadow);
	                            _scrollMouseTouchGameObject = null;

                                _touchMode = TouchMode.Grip;
	                            _gripObject.transform.parent = null;
	                            _gripObject.GetComponent<Gear>().LocalScale3D = new Vector3(MoveScale, MoveScale, MoveScale);
	                            audio.clip = AudioClipTireOff;
	                            audio.loop = false;
	                            audio.Play();
	                        }
	                        #endregion
	                    }
	                    #endregion
                    }
                    else if (_touchMode == TouchMode.Idle) {
						#region Move Mode
                        // The hotspot is a square at the top left, 7% of the screen height on each
                        // side.
                        if (Screen.height * 0.93f < v2.y && v2.x < 0.07 * Screen.height) { // 일시 정지
							PushPause();
                        }
                        else if (_isFinishedConversation) {
                            
                            // Starts a camera pan and the long-press check: records touch and
                            // camera positions and resets the press timer and its box.
                            _moveMouseTouchPoint2D = v2;
                            _cameraBoxMovePosition = _cameraBox.transform.localPosition;
                            _cameraBoxMovePositionSlerp = _cameraBoxMovePosition;
                            _touchMode = TouchMode.Move;
                            _touchesMove.Clear();
                            _touchesMove.Add(new PuzzleTouch(_cameraBox.transform.localPosition, 0f));

                            _touchDuration = 0f;
                            _touchBound = new Rect(_cameraBox.transform.localPosition.x, _cameraBox.transform.localPosition.z,
                                0f, 0f);

                            // The topmost board gear under the touch becomes a pull candidate,
                            // unless its pivot is not insertable, it is a Spring or FigureGear,
                            // any gear part sits above it on the pivot, or a locker is at its
                            // spot.
                            _pullObject = GetGearFromScreenPoint(v2);
                            if (_pullObject) {
                                Gear gear = _pullObject.GetComponent<Gear>();
                                GameObject rootPivot = model.PickupPivotObjectWithRadius(gear.Position2D, gear.Depth, 0.5f);
                                if (rootPivot && !rootPivot.GetComponent<Pivot>().IsInsertable) {
                                    _pullObject = null;
                                }
                                if (gear is Spring) _pullObject = null;
                                if (gear is FigureGear) _pullObject = null;

                                if(rootPivot) {
                                    Pivot rootPivotComponent = rootPivot.GetComponent<Pivot>();
                                    // Checks every depth from just above this gear's top part up
                                    // to the pivot's top.
                                    for (int depth = gear.Depth + gear.GearParts.Length; depth < (rootPivotComponent.Size + rootPivotComponent.Depth); depth++) {
                                        GearPart[] gearParts = model.Player_GetGearPartsFromRadius(rootPivotComponent.Position2D, depth, 0f);
                                        if (0 < gearParts.Length) {
                                            _pullObject = null;
                                            break;
                                        }
                                    }
                                }
                                if (rootPivot) {
                                    GameObject lockerObj = model.PickupLockerObjectWithRadius(gear.Position2D, gear.Depth, 0.5f);
                                    if (lockerObj) {
                                        _pullObject = null;
                                    }
                                }
                            }
                        }
                        #endregion
					}
					else {
						#region TouchMove
						// Pans relative to the start: every 35 pixels of drag move the camera box
						// one unit the opposite way, so a 70 pixel drag left moves it 2 units
						// right.
						Vector3 updatedCameraBoxMovePosition = _cameraBoxMovePosition;
						updatedCameraBoxMovePosition.x += (_moveMouseTouchPoint2D.x - v2.x) / 35f;
						updatedCameraBoxMovePosition.z += (_moveMouseTouchPoint2D.y - v2.y) / 35f;
						_cameraBox.transform.localPosition = updatedCameraBoxMovePosition;
                        _cameraBoxMovePositionSlerp = updatedCameraBoxMovePosition;

                        while (10 <= _touchesMove.Count) {
                            _touchesMove.RemoveAt(0);
                        }
                        _touchesMove.Add(new PuzzleTouch(_cameraBox.transform.localPosition, Time.deltaTime));
                        #region PullOut
                        // A long press with the camera kept still pulls a placed gear back into
                        // the strip; the camera path is boxed, and the box diagonal measures
                        // movement in world units.
                        if (_pullObject) {
                            _touchDuration += Time.deltaTime;
                            _touchBound.xMin = Mathf.Min(_touchBound.xMin, _cameraBox.transform.localPosition.x);
                            _touchBound.xMax = Mathf.Max(_touchBound.xMax, _cameraBox.transform.localPosition.x);
                            _touchBound.yMin = Mathf.Min(_touchBound.yMin, _cameraBox.transform.localPosition.z);
                            _touchBound.yMax = Mathf.Max(_touchBound.yMax, _cameraBox.transform.localPosition.z);

                            // Seconds: the wobble starts after lowBound and the pull out happens
                            // after highBound.
                            float lowBound = (_quickCard) ? 0.25f : 0.5f;
                            float highBound = (_quickCard) ? 0.7f : 2.5f;
                            float touchGap = Mathf.Sqrt((_touchBound.width * _touchBound.width) + (_touchBound.height * _touchBound.height));

                            // Held past highBound with under 0.35 of movement: the gear leaves the
                            // model, goes back into the strip, and input locks until the finger
                            // lifts and the strip settles.
                            if (highBound < _touchDuration && touchGap < 0.35f) {
                                if (_pullObject.audio) _pullObject.audio.Stop();
                                model.Player_SetActivateRootSpring(_pullObject, true);
                                model.Player_RemoveGameObject(_pullObject);
                                _pullObject.GetComponent<Gear>().Detach();
                                _pullObject.transform.parent = this.transform;
                                InsertUserGearNearly(_pullObject);
                                RearrangeAllUserGears(true);
                                _gripObject = null;
                                _pullObject = null;
                                _touchMode = TouchMode.LerpLockNoTouch;
                            }
                            else if ((highBound < _touchDuration || .35f <= touchGap)) {
                                InitializePullObject(_pullObject);
                                model.Player_SetActivateRootSpring(_pullObject, true);
                                _pullObject = null;
                            }
                            else if (lowBound < _touchDuration && _touchDuration <= highBound) {
                                if (_pullObject.audio && !_pullObject.audio.isPlaying) {
                                    Gear gear = _pullObject.GetComponent<Gear>();
                                    _pullObject.audio.clip = gear.AudioClips[1];
                                    _pullObject.audio.volume = 0.5f;
                                    _pullObject.audio.loop = true;
                                    _pullObject.audio.Play();
                                }
                                AnimatePullOut(_pullObject);
                            }
                            else if (_touchDuration == Time.deltaTime) {
                                model.Player_SetActivateRootSpring(_pullObject, false);
                            }
                        }
                        #endregion
						#endregion
					}
                }
                else if (touchCount == 2 && _isFinishedConversation) {
                    if (_pullObject) {
                        InitializePullObject(_pullObject);
                        model.Player_SetActivateAllSprings(true);
                        _pullObject = null;
                    }
                    _cameraBoxMovePositionSlerp = _cameraBox.transform.localPosition;
                    Vector2 v2A = BaseMenu.GetTouchPosition(0);
                    Vector2 v2B = BaseMenu.GetTouchPosition(1);
                    Vector2 v2Center = (v2A + v2B) / 2f;
                    if (_touchMode != TouchMode.ZoomTiltAndRotate) {
                        _moveMouseTouchDistance = Vector2.Distance(v2A, v2B);
                        _moveMouseTouchPoint2D = v2Center;
                        _moveMouseTouchQuaternion = _cameraBox.transform.localRotation;
                        _touchMode = TouchMode.ZoomTiltAndRotate;
                    }
                    else {
                        float touchDistance = Vector2.Distance(v2A, v2B);
                        // The zoom step is 40 per screen height of distance change: on a 1000
                        // pixel screen, fingers moving 50 pixels apart give -2.
                        float deltaZoom = (_moveMouseTouchDistance - touchDistance) / Screen.height * 40f;
                        ZoomDelta(deltaZoom);
                        _moveMouseTouchDistance = touchDistance;

                        float shortLen = Mathf.Min(Screen.width, Screen.height);
                        // Movement of the finger centre since the start, as a fraction of the
                        // shorter screen side, clamped to -1..1.
                        float dirX = Mathf.Max(-1f, Mathf.Min(1f, (v2Center.x - _moveMouseTouchPoint2D.x) / shortLen));
                        float dirY = Mathf.Max(-1f, Mathf.Min(1f, (_moveMouseTouchPoint2D.y - v2Center.y) / shortLen));
                        // Tilt adds up to 85 degrees to the starting pitch, wraps to -180..180,
                        // and is clamped so stage angle plus tilt stays within 0 to 135. With a
                        // stage angle of 30, starting pitch 60 and dirY 1: 145 plus 30 is 175,
                        // clamped to 135, minus 30 leaves 105. Sideways movement rolls by up to 85
                        // degrees.
                        float rotate360X = _moveMouseTouchQuaternion.eulerAngles.x + dirY * 85f;
                        while (180f < rotate360X) rotate360X -= 360f;
                        rotate360X += _stage.CameraAngle;
                        rotate360X = Mathf.Max(0f, Mathf.Min(135f, rotate360X));
                        rotate360X -= _stage.CameraAngle;
                        _cameraBox.transform.localRotation = Quaternion.Euler(rotate360X, 0f, dirX * 85f);
                    }
                }
                else {
                    #region Remove Tick
                    // Fling on release: sample times are summed, the displacement is taken from
                    // the samples inside the first 0.15 seconds, and speed is that displacement
                    // over the total time; the target moves against the finger, as in a drag.
                    if (_touchMode == TouchMode.Scroll && 2 < _touchesScroll.Count) {
                        float timeSum = 0f;
                        float distanceSum = 0f;
                        foreach (PuzzleTouch pt in _touchesScroll) {
                            timeSum += pt.DeltaTime;
                            if (timeSum <= 0.15f) {
                                distanceSum = pt.TouchPoint3D.x - _touchesScroll[0].TouchPoint3D.x;
                            }
                        }
                        if (0f < timeSum) {
                            _scrollPosition3DLerpX -= distanceSum / timeSum;
                            // Without a fling, a strip left past either end gets that end as its
                            // target.
                            if (_scrollPosition3DLerpX == _scrollPosition3DX) {
                                if (_scrollPosition3DX < 0f) {
                                    _scrollPosition3DLerpX = 0f;
                                }
                                else if (_scrollWidth < _scrollPosition3DX) {
                                    _scrollPosition3DLerpX = _scrollWidth;
                                }
                            }
                        }
                        _touchesScroll.Clear();
                    }
                    else if (_touchMode == TouchMode.Move && 2 < _touchesMove.Count /* 강제된 타임라인을 사용하여 감속을 적용 */
                        && 0.01f < Vector3.Distance(_touchesMove[_touchesMove.Count - 1].TouchPoint3D, _touchesMove[0].TouchPoint3D)) {
                        // Camera fling, only after moving more than 0.01: half the speed is added
                        // to the camera target, and without a fling a camera outside the work area
                        // gets the nearest edge as its target.
                        float timeSum = 0f;
                        Vector3 postV = Vector3.zero;
                        foreach (PuzzleTouch pt in _touchesMove) {
                            timeSum += pt.DeltaTime;
                            if (timeSum <= 0.15f) {
                                postV = (pt.TouchPoint3D - _touchesMove[0].TouchPoint3D);
                            }
                        }
                        if (0f < timeSum) {
                            Vector2 v2 = new Vector2(postV.x / timeSum, postV.z / timeSum);
                            _cameraBoxMovePositionSlerp.x += (v2.x) / 2f;
                            _cameraBoxMovePositionSlerp.z += (v2.y) / 2f;
                            if (_cameraBoxMovePositionSlerp.x == _cameraBox.transform.localPosition.x &&
                                _cameraBoxMovePositionSlerp.z == _cameraBox.transform.localPosition.z) {
                                Rect rect = _stage.WorkArea;
                                if (_cameraBox.transform.localPosition.x < rect.xMin) _cameraBoxMovePositionSlerp.x = rect.xMin;
                                else if (rect.xMax < _cameraBox.transform.localPosition.x) _cameraBoxMovePositionSlerp.x = rect.xMax;
                                if (_cameraBox.transform.localPosition.z < rect.yMin) _cameraBoxMovePositionSlerp.z = rect.yMin;
                                else if (rect.yMax < _cameraBox.transform.localPosition.z) _cameraBoxMovePositionSlerp.z = rect.yMax;
                            }
                        }
                        _touchesMove.Clear();
                    }
                    #endregion
                    #region Give Up Pull Mode
                    // Lifting the finger during a press cancels any pull.
                    if (_pullObject) {
                        InitializePullObject(_pullObject);
                        model.Player_SetActivateRootSpring(_pullObject, true);
                        _pullObject = null;
                    }
                    #endregion
                    // In every other case, including no touch, the pitch eases back into 0 to 90
                    // degrees of absolute angle and the roll back to 0.
                    _touchMode = TouchMode.Idle;
                    float restoreRate360X = _cameraBox.transform.localEulerAngles.x;
                    while (180f < restoreRate360X) restoreRate360X -= 360f;
                    restoreRate360X += _stage.CameraAngle;
                    restoreRate360X = Mathf.Max(0f, Mathf.Min(90f, restoreRate360X));
                    restoreRate360X -= _stage.CameraAngle;
                    _cameraBox.transform.localRotation = Quaternion.Lerp(_cameraBox.transform.localRotation, Quaternion.Euler(restoreRate360X, 0f, 0f), Time.deltaTime * 8f);
                }
            }
            #endregion
			#region User Gear Apply
			// Strip ease at rate 2 inside the strip and 4 outside it; while the offset is past an
			// end, the target's overshoot halves each frame. A target of -4 goes to -2, then -1,
			// toward 0; on a width of 6, a target of 10 goes to 8, then 7.
			if (1e-05f < Mathf.Abs(_scrollPosition3DX - _scrollPosition3DLerpX) && !_introUserGearDo) {
                float hardness = (0f <= _scrollPosition3DX && _scrollPosition3DX <= _scrollWidth) ? 2f : 4f;
                _scrollPosition3DX = Mathf.Lerp(_scrollPosition3DX, _scrollPosition3DLerpX, Time.deltaTime * hardness);
                if (_scrollPosition3DX < 0f) {
                    _scrollPosition3DLerpX /= 2f;
                }
                else if (_scrollWidth < _scrollPosition3DX) {
                    _scrollPosition3DLerpX = _scrollWidth + (_scrollPosition3DLerpX - _scrollWidth) / 2f;
                }
                foreach (GameObject obj in _scrollObjects) {
                    LocateUserGear(obj, _scrollPosition3DX);
                }
            }
            else if (_introUserGearDo) {
                if (1e-05f < Mathf.Abs(_scrollPosition3DX - _scrollPosition3DLerpX)) {
                    _scrollPosition3DX = Mathf.Lerp(_scrollPosition3DX, _scrollPosition3DLerpX, Time.deltaTime * 2f);
                    foreach (GameObject obj in _scrollObjects) {
                        LocateUserGear(obj, _scrollPosition3DX);
                    }
                }
                else {
                    _introUserGearDo = false;
                }
            }
            #endregion
            #region CameraBox Move Slerp
            // Eases the camera box toward its target at rate 4 inside the work area shifted 5
            // units down in z; while the camera is outside it, the target's overshoot halves each
            // frame, so with xMin 0 a target of -6 becomes -3, then -1.5.
            if (0.01f < Mathf.Abs(_cameraBox.transform.localPosition.x - _cameraBoxMovePositionSlerp.x) || 
                0.01f < Mathf.Abs(_cameraBox.transform.localPosition.z - _cameraBoxMovePositionSlerp.z)) {

                Rect workArea = _stage.WorkArea;
                workArea.yMin -= 5f;
                workArea.yMax -= 5f;
                Vector3 cameraPosition = _cameraBox.transform.localPosition;
                cameraPosition = Vector3.Lerp(cameraPosition, _cameraBoxMovePositionSlerp, Time.deltaTime * 4f);

                if (cameraPosition.x < workArea.xMin) {
                    _cameraBoxMovePositionSlerp.x = workArea.xMin - (workArea.xMin - _cameraBoxMovePositionSlerp.x) / 2f;
                }
                else if (workArea.xMax < cameraPosition.x) {
                    _cameraBoxMovePositionSlerp.x = workArea.xMax + (_cameraBoxMovePositionSlerp.x - workArea.xMax) / 2f;
                }
                if (cameraPosition.z < workArea.yMin) {
                    _cameraBoxMovePositionSlerp.z = workArea.yMin - (workArea.yMin - _cameraBoxMovePositionSlerp.z) / 2f;
                }
                else if (workArea.yMax < cameraPosition.z) {
                    _cameraBoxMovePositionSlerp.z = workArea.yMax + (_cameraBoxMovePositionSlerp.z - workArea.yMax) / 2f;
                }
                _cameraBox.transform.localPosition = cameraPosition;
            }
            #endregion
            return;
        }// end default
        }// end switch
        #endregion
    }

    #region GearFunctions
    /// <summary>
    /// Checks depths from the top layer down and returns the first gear hit, so the topmost gear
    /// under the point wins; null when none is found.
    /// </summary>
    private GameObject GetGearFromScreenPoint(Vector3 point) {
        Vector3 position;
        GameObject gearObject;
        for (int i = Part.CountOfDepths - 1; 0 <= i; i--) {
            position = GetPositionFromScreenPoint(point, Part.DepthGap * i);
            gearObject = PuzzleModel.Singleton.PickupGearObject(new Vector2(position.x, position.z), i);
            if (gearObject) return gearObject;
        }
        return null;
    }
    /// <summary>
    /// Rocks a gear being pulled out: the z tilt aims at 1.2 times the half range on the current
    /// side and flips side once the tilt passes the half range, while the gear lifts toward 0.8
    /// above its depth height. Bigger single-part gears rock slower and by a smaller angle,
    /// multi-part gears by 2.5 degrees; a large gear aims at 8.8 until it passes 7.33, then at
    /// -8.8.
    /// </summary>
    private void AnimatePullOut(GameObject obj) {
        Gear gear = obj.GetComponent<Gear>();
        Vector3 inputEulerAngle = obj.transform.localRotation.eulerAngles;
        // Maps z from 0..360 to -180..180 so the side checks work.
        if (180f < inputEulerAngle.z) inputEulerAngle.z -= 360f;
		float slerpRatio, halfAnglableRange;

		if (gear.GearParts.Length == 1) {
			switch (gear.GearParts[0].Kind) {
			case GearPartKind.NormalHuge:
			case GearPartKind.FineHuge:
			case GearPartKind.UselessHuge:
				slerpRatio = Time.deltaTime * 4f;
				halfAnglableRange = 5f;
				break;
			case GearPartKind.NormalLarge:
			case GearPartKind.FineLarge:
			case GearPartKind.UselessLarge:
				slerpRatio = Time.deltaTime * 8f;
				halfAnglableRange = 7.33f;
				break;
			case GearPartKind.NormalMedium:
			case GearPartKind.NormalMediumHalf:				
			case GearPartKind.FineMedium:
			case GearPartKind.FineMediumHalf:				
			case GearPartKind.UselessMedium:
				slerpRatio = Time.deltaTime * 16f;
				halfAnglableRange = 9.67f;
				break;
			default:
				slerpRatio = Time.deltaTime * 20f;
				halfAnglableRange = 10f;
				break;
			}
		}
		else {
			slerpRatio = Time.deltaTime * 16f;
			halfAnglableRange = 2.5f;
		}

		float overAngle = 1.2f * halfAnglableRange;
        if (inputEulerAngle.z < -halfAnglableRange) _pullOutDirection = 1;
        else if (halfAnglableRange < inputEulerAngle.z) _pullOutDirection = -1;
        if (_pullOutDirection == 1) inputEulerAngle.z = overAngle;
        else if (_pullOutDirection == -1) inputEulerAngle.z = -overAngle;
        Vector3 liftedPosition = obj.transform.localPosition;
        liftedPosition.y = gear.Depth * Part.DepthGap + 0.8f;
        obj.transform.localRotation = Quaternion.Lerp(obj.transform.localRotation, Quaternion.Euler(inputEulerAngle), slerpRatio);
        // The lift eases 6.5 times slower than the tilt.
        obj.transform.localPosition = Vector3.Lerp(obj.transform.localPosition, liftedPosition, slerpRatio / 6.5f);
    }
    /// <summary>
    /// Undoes the wobble: stops the sound, zeroes the z tilt and drops the gear to its depth
    /// height.
    /// </summary>
    private void InitializePullObject(GameObject pullObject) {
        if (pullObject.audio && pullObject.audio.isPlaying) pullObject.audio.Stop();
        Vector3 localEulerAngles = pullObject.transform.localRotation.eulerAngles;
        localEulerAngles.z = 0f;
        pullObject.transform.localRotation = Quaternion.Euler(localEulerAngles);
        Vector3 restingPosition = pullObject.transform.localPosition;
        restingPosition.y = pullObject.GetComponent<Gear>().Depth * Part.DepthGap;
        pullObject.transform.localPosition = restingPosition;
    }
    /// <summary>
    /// Replaces the materials of the object and every descendant with the single gold material.
    /// </summary>
    private void ChangeGoldMaterial(GameObject obj) {
		Renderer objRenderer = obj.GetComponent<Renderer>();
		if (objRenderer) objRenderer.materials = new Material[] { Resources.Load("Materials/Mobile/Gold", typeof(Material)) as Material };
		for (int i = 0; i < obj.transform.childCount; i++) ChangeGoldMaterial(obj.transform.GetChild(i).gameObject);
    }
    #endregion

	#region Shuffles
    /// <summary>
    /// Moves gears in random order into a new list; at each step every remaining gear is equally
    /// likely, so every order is equally likely.
    /// </summary>
    private void ShuffleScrollObjects() {
        List<GameObject> shuffledObjects = new List<GameObject>();
        while(0 < _scrollObjects.Count) {
            int random = UnityEngine.Random.Range(0, _scrollObjects.Count);
            shuffledObjects.Add(_scrollObjects[random]);
            _scrollObjects.RemoveAt(random);
        }
        _scrollObjects = shuffledObjects;
    }
    #endregion

    /// <summary>
    /// Adds to the zoom ratio, clamps it to the limits set in Awake, and moves the camera for its
    /// current pitch.
    /// </summary>
    protected override void ZoomDelta(float deltaZ) {
        _zoomRatio += deltaZ;
        _zoomRatio = Mathf.Max(_minZoom, Mathf.Min(_maxZoom, _zoomRatio));
        float x = Camera.main.transform.localRotation.eulerAngles.x;
        SetCameraPosition(x, _zoomRatio);
    }

    #region Send Debug Records
    /// <summary>
    /// Rebuilds one strip gear from a table: the prefab name picks what to instantiate,
    /// Part.DecodeFrom restores the rest, and the gear is appended in read order.
    /// </summary>
    private void Debug_DecodeGameObjectFrom(Hashtable ht) {
        string prefabName = Convert.ToString(ht["PrefabName"]);
        GameObject obj = PuzzleModel.Singleton.InstantiateObject(prefabName, false);
        Part part = obj.GetComponent<Part>();
        part.DecodeFrom(ht);
        obj.transform.parent = this.transform;
        _scrollObjects.Add(obj);

    }
    /// <summary>
    /// Reads JSON made of Count plus OBJ0, OBJ1 and so on, as written by Debug_GetJsonOfScrolls; a
    /// missing Count converts to 0, so nothing is read.
    /// </summary>
    public void Debug_SetJsonOfScrolls(string json) {
        Hashtable ht = MiniJSON.JsonDecode(json) as Hashtable;
        int count = Convert.ToInt32(ht["Count"]);
        for (int i = 0; i < count; i++) {
            Hashtable htObject = ht["OBJ" + i] as Hashtable;
            Debug_DecodeGameObjectFrom(htObject);
        }
    }

    /// <summary>
    /// The object name is stored as the prefab name that Debug_DecodeGameObjectFrom passes to
    /// InstantiateObject.
    /// </summary>
    private void Debug_EncodeGameObjectTo(Hashtable ht, GameObject obj) {
        ht.Add("PrefabName", obj.name);
        Part part = obj.GetComponent<Part>();
        part.EncodeTo(ht);
    }

    /// <summary>
    /// Writes the strip in order as OBJ0, OBJ1 and so on, with Count set to the number written.
    /// </summary>
    private string Debug_GetJsonOfScrolls() {
        int i = 0;
        Hashtable ht = new Hashtable();
        foreach (GameObject obj in _scrollObjects) {
            Hashtable htObject = new Hashtable();
            Debug_EncodeGameObjectTo(htObject, obj);
            ht.Add("OBJ" + i++, htObject);
        }
        ht.Add("Count", i);
        return MiniJSON.JsonEncode(ht);
    }

    /// <summary>
    /// Uploads the board and the remaining strip as JSON, together with play time and local time;
    /// the result number is 0.
    /// </summary>
    private void Debug_SendPuzzleResult() {
        PuzzleResult pr = new PuzzleResult();
        pr.PuzzleResultNo = 0;
        pr.PuzzleGroupNo = _stage.PuzzleGroupNo;
        pr.PuzzleStageNo = _stage.PuzzleStageNo;
        pr.UserID = PuzzleModel.Singleton.User.ID;
        pr.PlayTime = _playTime;
        pr.CreatedTime = DateTime.Now;
        pr.Objects = PuzzleModel.Singleton.GetJsonOfObjects();
        pr.Scrolls = Debug_GetJsonOfScrolls();
        pr.Description = string.Empty;
        StartCoroutine(pr.QueryToServer("SavePuzzleResult", null, null, null));
    }
    #endregion

    /// <summary>
    /// Draws each frame in order: dashboard (pause button, stage number, clock and progress gear),
    /// the door screen for the touch mode, the time-attack banner, then either the conversation or
    /// the clear board, and finally the base GUI.
    /// </summary>
    protected override void OnGUI() {
        // Dashboard
        GUI.DrawTexture(_rectDBPause, _texDBPause);
        for (int i = 0; i < _texDBStageNumbers.Length; i++) {
            if (_texDBStageNumbers[i]) GUI.DrawTexture(_rectDBStageNumbers[i], _texDBStageNumbers[i]);
        }
        #region Update Play Time Display
        // Glyphs refresh only when the second changes, minutes only when they change in turn, and
        // hours after that; 3725.4 seconds shows 1:02:05.
        int second = (int)(_playTime % 60f);
        if (_lastSeconds != second) {
            _texPlayTime[5] = _htDBTexTimeLetters[(second / 10).ToString()] as Texture;
            _texPlayTime[6] = _htDBTexTimeLetters[(second % 10).ToString()] as Texture;
            _lastSeconds = second;

            int minutes = (int)((_playTime % (60f * 60f)) / 60f);
            if (_lastMinutes != minutes) {
                _texPlayTime[2] = _htDBTexTimeLetters[(minutes / 10).ToString()] as Texture;
                _texPlayTime[3] = _htDBTexTimeLetters[(minutes % 10).ToString()] as Texture;
                _lastMinutes = minutes;

                // Hours have one slot, so they stop at 9.
                int hours = Mathf.Min(9, (int)(_playTime / (60f * 60f)));
                if (_lastHours != hours) {
                    _texPlayTime[0] = _htDBTexTimeLetters[hours.ToString()] as Texture;
                    _lastHours = hours;
                }
            }
            // Recentres each slot on its stored point because digit glyphs differ in width.
            for (int i = 0; i < _texPlayTime.Length; i++) {
                _rectPlayTime[i] = StratchRect.Center(_v2PlayTime[i], _texPlayTime[i]);
            }
        }
        #endregion
        for (int i = 0; i < _texPlayTime.Length; i++) {
            GUI.DrawTexture(_rectPlayTime[i], _texPlayTime[i]);
        }
        #region Completed Ratio
        // On change, plays the forward or back gear sound unless one is playing, then moves the
        // gear along its track and turns it; a ratio of 0.5 puts it halfway at 180 degrees.
        if (_completeRatio != _completeRatioOld) {
			if (0f < _completeRatio) {
                if (_completeRatioOld < _completeRatio && !CompletedRatioAudioSource.isPlaying) {
                    if (CompletedRatioAudioSource.clip != AudioCompleteGearGo) {
    					CompletedRatioAudioSource.clip = AudioCompleteGearGo;
                    }
					CompletedRatioAudioSource.loop = false;
                    CompletedRatioAudioSource.volume = 0.3f;
					CompletedRatioAudioSource.Play();
                }
                else if (_completeRatio < _completeRatioOld && !CompletedRatioAudioSource.isPlaying) {
                    if (CompletedRatioAudioSource.clip != AudioCompleteGearBack) {
	                    CompletedRatioAudioSource.clip = AudioCompleteGearBack;
                	}
	                CompletedRatioAudioSource.loop = false;
	                CompletedRatioAudioSource.volume = 0.3f;
	                CompletedRatioAudioSource.Play();
                }
            }
            _completeRatioOld = _completeRatio;
            _rectDBGear = StratchRect.CenterByFixedScale(_startCompleteRatioX + (_endCompleteRatioX - _startCompleteRatioX) * _completeRatio, _completeRatioY, _texDBGear);
            _completeGearAngle = 360f * _completeRatio * 1f;
        }
        #endregion
        GUI.DrawTexture(_rectDBDots, _texDBDots);
        // The GUI matrix is saved and restored so the rotation affects only the gear.
        Matrix4x4 oldMatrix = GUI.matrix;
        GUIUtility.RotateAroundPivot(_completeGearAngle, _rectDBGear.center);
        GUI.DrawTexture(_rectDBGear, _texDBGear);
        GUI.matrix = oldMatrix;
		#region PopUp Effects
        #region Closing Doors
        switch (_touchMode) {
        case TouchMode.ClosingAtPause: ClosingDoorsOnGUI(false); break;
        case TouchMode.OpeningAtPause: OpeningDoorsOnGUI(); break;
        case TouchMode.ClosingAtTimeout: ClosingDoorsOnGUI(true); break;
		}
        #endregion
        #region Timer
        // Time-attack banner for timed stages: loaded within the first 2.9 seconds with the alert
        // sound, it eases in from above over 1.2 seconds, holds, eases out downward from 1.7
        // seconds, and is dropped with the sound after 2.9.
        if (0f < _stage.TimeLimit) {
            if (!_texTimeAttack && _purePlayTime < 2.9f) {
                _texTimeAttack = LoadTexture("TextMenu_TimeAttack");
                _rectTimeAttack[0] = StratchRect.Center(0.5f, 1.1f, _texTimeAttack);
                _rectTimeAttack[1] = StratchRect.Center(0.5f, 0.5f, _texTimeAttack);
                _rectTimeAttack[2] = StratchRect.Center(0.5f, -1f, _texTimeAttack);
                _rectTimeAttack[3] = _rectTimeAttack[0];
                PlayAlertSound();
            }
            if (_purePlayTime < 1.2f) {
                _rectTimeAttack[3] = EaseRect.Out(_rectTimeAttack[0], _rectTimeAttack[1], 1.2f, _purePlayTime);
            }
            else if (1.7f < _purePlayTime && _purePlayTime < 2.9f) {
                _rectTimeAttack[3] = EaseRect.In(_rectTimeAttack[1], _rectTimeAttack[2], 1.2f - .5f, _purePlayTime - 1.2f - .5f);
            }
            else if (2.9f < _purePlayTime && _texTimeAttack) {
                _texTimeAttack = null;
                StopAlertSound();
            }
            if (_texTimeAttack) {
                GUI.skin = SkinCustom;
                GUILayout.BeginArea(new Rect(0f, 0f, Screen.width, Screen.height));
                GUI.DrawTexture(_rectTimeAttack[3], _texTimeAttack);
                GUILayout.EndArea();
            }
        }
        #endregion
        // The conversation shows only while no door is up and pages remain; a tap on the frame
        // turns a fully typed page or otherwise sets the large offset, and the finished flag is
        // recomputed on each tap.
        if (_doorL == null && _conversation != null && _dialogIndex < _conversation.Count) { // On InGame
            GUI.skin = SkinCustom;
    		GUILayout.BeginArea(new Rect(0f, 0f, Screen.width, Screen.height));
			if (StratchGUI.Button(_dialogFrameRect, _dialogFrame)) {
				if (_dialogFont.TypingIsCompleted(0)) {
	                if (_dialogIndex < _conversation.Count) {
	                    ++_dialogIndex;
	                    _dialogFont.ResetTypingCount();
	                    if (_dialogIndex < _conversation.Count) _typingOffset = 0;
	                    else _typingOffset = 999999;
	                }
				}
				else {
					_typingOffset = 999999;
				}
				_isFinishedConversation = _conversation.Count <= _dialogIndex;
			}
			if (_dialogIndex < _conversation.Count) {
				_dialogFont.DrawStringOnGUIAtRatioPosition((_dialogFrameRect.xMin + _dialogFrameRect.width * 0.06f * 0.5f) / Screen.width, (_dialogFrameRect.yMin + _dialogFrameRect.height * 0.25f) / Screen.height,
														   _dialogFrameRect.width * 0.95f / Screen.width, _dialogFrameRect.height / Screen.height,
														   _conversation[_dialogIndex].Text, _typingOffset, false);
				// The next-page cursor blinks on even whole seconds and is hidden on the last
				// page.
				if (_dialogIndex < _conversation.Count - 1 && (int)_purePlayTime % 2 == 0) {
                    GUI.DrawTexture(_dialogNextIconRect, _dialogNextIcon);
				}
			}

            GUILayout.EndArea();
        } // Instruction Conversation
		else {
			if (_isThirdCompleted) { // On Clear Board
                GUI.skin = SkinCustom;
        		GUILayout.BeginArea(new Rect(0f, 0f, Screen.width, Screen.height));
				// The board sits higher when a new floor opened, to leave room for its title;
				// textures and text load on the first frame.
				float startRatioY = (_openNewFloorNumber == -999) ? 0.22f : 0.12f;
				if (!_texScoreBoard) {
					_texClear = LoadTexture("StageClear_ClearText");
					_rectClear = StratchRect.Center(0.5f, startRatioY + 0.12f, _texClear);
					_texScoreBoard = LoadTexture("StageClear_PrizeBox");
					_texScoreBoardRect = StratchRect.Center(0.5f, startRatioY + 0.38f, _texScoreBoard);
					
					// Headline: first record when there was no earlier best, new record when it
					// was beaten, otherwise pass; a tie counts as a pass.
					if (_lastScore == 0u) {
						_scoreLines[0] = DialogManager.GetSentence("FIRSTRECORD");
					}
					else if (_lastScore < _score) {
						_scoreLines[0] = DialogManager.GetSentence("NEWRECORD");
					}
					else {
						_scoreLines[0] = DialogManager.GetSentence("PASSSTAGE");
					}
					_scoreLines[1] = DialogManager.GetSentence("SCORE") + " " + _score.ToString();
					if (0u < _lastScore) _scoreLines[1] += " (" + DialogManager.GetSentence("MYHIGHSCORE") + " " + _lastScore.ToString() + ")";


					_texMedal[0] = LoadTexture("StageClear_MedalBronze");
					_texMedal[1] = LoadTexture("StageClear_MedalSilver");
					_texMedal[2] = LoadTexture("StageClear_MedalGold");
					_rectMedal = StratchRect.TopByFixedScale(0.13f, startRatioY + 0.225f, _texMedal[0]);
					_scoreLines[2] = DialogManager.GetSentence("SCORE_IN_COMPLETEDSTAGE");
					// The AAA token in the sentence is replaced with the gold gained.
					_scoreLines[2] = _scoreLines[2].Replace("AAA", _gainGoldCount.ToString());
					_scoreLines[3] = string.Empty;
					if (_openNewFloorNumber != -999) {
						_texOpenAtClear = LoadTexture("StageClear_OpenText");
						_rectOpenAtClear = StratchRect.Center(0.5f, startRatioY + 0.64f, _texOpenAtClear);
						switch (_openNewFloorNumber) {
						case -1: _texOpenFloorAtClear = LoadTexture("MenuTitle_FloorB1"); break;
						case 0: _texOpenFloorAtClear = LoadTexture("MenuTitle_FloorLobby"); break;
						case 1: _texOpenFloorAtClear = LoadTexture("MenuTitle_Floor1st"); break;
						case 2: _texOpenFloorAtClear = LoadTexture("MenuTitle_Floor2nd"); break;
						case 3: _texOpenFloorAtClear = LoadTexture("MenuTitle_Floor3rd"); break;
						case 4: _texOpenFloorAtClear = LoadTexture("MenuTitle_Floor4th"); break;
						case 5: _texOpenFloorAtClear = LoadTexture("MenuTitle_Floor5th"); break;
						case 6: _texOpenFloorAtClear = LoadTexture("MenuTitle_Floor6th"); break;
						case 7: _texOpenFloorAtClear = LoadTexture("MenuTitle_Floor7th"); break;
						case 8: _texOpenFloorAtClear = LoadTexture("MenuTitle_Floor8th"); break;
						default: _texOpenFloorAtClear = null; break;
						}
						if (_texOpenFloorAtClear) {
							_rectOpenFloorAtClear = StratchRect.Center(0.5f, startRatioY + 0.74f, _texOpenFloorAtClear);
						}
					}
				}

				// The ranking line is built once, after the server reply sets _totalRanking; the
				// format groups digits in thousands, so 1234 shows as 1,234.
				if (0u < _totalRanking && _scoreLines[3].Equals(string.Empty)) {
					string rankingLabel = DialogManager.GetSentence("STAGERANKING");
					string rankingSuffix;
					if (!PuzzleModel.Language().Equals("English")) rankingSuffix = DialogManager.GetSentence("RANKINGLEVEL");
					else rankingSuffix = EnglishRankingSuffix(_ranking);
					_scoreLines[3] = string.Format(rankingLabel + " {0:###,###,###,###,###,###,###}" + rankingSuffix, _ranking);
				}

				if (StratchGUI.Button(_texScoreBoardRect, _texScoreBoard) && !_isExitingOnBoard) {
                    if(ReturnLevel.Equals("CreditsMenu")) {
                        CreditsMenu2.AutoReturnToMainMenu = true;
                    }

                    ExitOnClearBoard();
				}
                GUI.DrawTexture(_rectClear, _texClear);
				// Medal counts 1 and 2 draw bronze and silver; any other count, including the
				// default 3, draws gold.
				switch (_medalCount) {
				case 1: GUI.DrawTexture(_rectMedal, _texMedal[0]); break;
				case 2: GUI.DrawTexture(_rectMedal, _texMedal[1]); break;
				default: GUI.DrawTexture(_rectMedal, _texMedal[2]); break;
				}

				float originRatioX;
				// Score text x position depends on the GUI resolution width.
				switch ((int)PuzzleModel.GUIResolution.x) {
				case 320:
				case 640: originRatioX = 0.300f; break;
				case 768: originRatioX = 0.320f; break;
				default: originRatioX = 0.290f; break;
				}
				BaseMenu._dialogFont.DrawLeftStringOnGUI(originRatioX, startRatioY + 0.298f, _scoreLines[0]);
				BaseMenu._dialogFont.DrawLeftStringOnGUI(originRatioX, startRatioY + 0.349f, _scoreLines[1]);
				BaseMenu._dialogFont.DrawLeftStringOnGUI(originRatioX, startRatioY + 0.400f, _scoreLines[2]);
				BaseMenu._dialogFont.DrawLeftStringOnGUI(originRatioX, startRatioY + 0.451f, _scoreLines[3]);

				if (_texOpenFloorAtClear && _texOpenAtClear) {
					// Blinks the new-floor text: 0.425 seconds on, then 0.425 off.
					if ((int)(_purePlayTime / 0.425f % 2f) == 0) {
                        GUI.DrawTexture(_rectOpenFloorAtClear, _texOpenFloorAtClear);
                        GUI.DrawTexture(_rectOpenAtClear, _texOpenAtClear);
					}
				}

				GUILayout.EndArea();
			} // On Clear Board
		}
        #endregion

        base.OnGUI();
    }

	/// <summary>
	/// Scene history is popped only outside the editor, then the exit starts with no delay.
	/// </summary>
	private void ExitOnClearBoard() {
		_isExitingOnBoard = true;
		if (!ReturnLevel.Equals("PuzzleManager")) PopSceneHistory(); // 에디터에서는 장면 기록이 없다
		StartCoroutine(ExitToScene(0f));
	}

    /// <summary>
    /// Ordinal suffix: 0 gives none, any number whose tens digit is 1 gives th (112th), otherwise
    /// endings 1, 2 and 3 give st, nd and rd (22nd) and the rest th.
    /// </summary>
    private string EnglishRankingSuffix(uint rank) {
        if (0 == rank) return string.Empty;
        if (1 == rank / 10 % 10) return "th"; // 11th, 12th, 13th
        switch (rank % 10) {
        case 1: return "st";
        case 2: return "nd";
        case 3: return "rd";
        default: return "th";
        }
    }

    /// <summary>
    /// Closes the doors over _doorDuration: creates both doors at their open positions on first
    /// use, slides them shut, slides the buttons in from off screen, and eases the lights to the
    /// door palette. Buttons answer clicks during and after the slide; in timeout mode only the
    /// time-out text shows.
    /// </summary>
    private void ClosingDoorsOnGUI(bool isTimeOut = false) {
		GUI.skin = SkinCustom;
		GUILayout.BeginArea(new Rect(0f, 0f, Screen.width, Screen.height));

        // The next stage is offered outside the lobby when this is not the last stage, a next
        // stage exists, and the player has at least its required gold.
        bool nextStageAvailable = SI.FloorNumber != 0 && !SI.IsLastStage && _nextSI != null && _nextSI.RequiredGold <= PuzzleModel.Singleton.ClientData.Gold;

        if (_doorPosition < _doorDuration) {
            if (!_doorL) { // Open Door
                UnityEngine.Object doorPrefabL = Resources.Load("Prefabs/Dashboard/Dashboard_PauseScreenL", typeof(GameObject));
                _doorL = (GameObject)UnityEngine.Object.Instantiate(doorPrefabL);
                _doorL.transform.parent = this.transform;
            _doorL.transform.localPosition = _doorLOpeningPosition;
                _doorL.transform.localRotation = Quaternion.Euler(new Vector3(270f, 0f, 0f));
                _doorL.transform.localScale = new Vector3(0.148f, 0.148f, 0.148f);
            }
            if (!_doorR) { // Open Door
				UnityEngine.Object doorPrefabR = Resources.Load("Prefabs/Dashboard/Dashboard_PauseScreenR", typeof(GameObject));
				_doorR = (GameObject)UnityEngine.Object.Instantiate(doorPrefabR);
				_doorR.transform.parent = this.transform;
            _doorR.transform.localPosition = _doorROpeningPosition;
				_doorR.transform.localRotation = Quaternion.Euler(new Vector3(270f, 0f, 0f));
				_doorR.transform.localScale = new Vector3(0.148f, 0.148f, 0.148f);
                _doorR.audio.Play();
            }
			#region Create Buttons
            if (!isTimeOut) {
		        // Buttons stack from 0.3 or 0.4 of the screen height, 0.2 apart; Resume enters
		        // from the left and the others from the right.
		        float ratioY = (nextStageAvailable) ? 0.3f : 0.4f;
                if (!_texDoorNextStage && nextStageAvailable) {
                    _texDoorNextStage = LoadTexture("TextMenu_NextStage");
                    _rectDoorNextStage[0] = StratchRect.Center(2f, ratioY, _texDoorNextStage);
                    _rectDoorNextStage[1] = StratchRect.Center(0.5f, ratioY, _texDoorNextStage);
                    _rectDoorNextStage[2] = _rectDoorResume[0];
                    ratioY += 0.2f;
                }
				if (!_texDoorResume) {
					_texDoorResume = LoadTexture("TextMenu_Resume");
                    _rectDoorResume[0] = StratchRect.Center(-1f, ratioY, _texDoorResume);
                    _rectDoorResume[1] = StratchRect.Center(.5f, ratioY, _texDoorResume);
                    _rectDoorResume[2] = _rectDoorResume[0];
                    ratioY += 0.2f;
				}
                if (!_texDoorGiveUp) {
                    _texDoorGiveUp = LoadTexture("TextMenu_GiveUp");
                    _rectDoorGiveUp[0] = StratchRect.Center(2f, ratioY, _texDoorGiveUp);
                    _rectDoorGiveUp[1] = StratchRect.Center(.5f, ratioY, _texDoorGiveUp);
                    _rectDoorGiveUp[2] = _rectDoorGiveUp[0];
				}
			}
			else {
				if (!_texDoorTimeout) {
					_texDoorTimeout = LoadTexture("TextMenu_TimeOut");
                    _rectDoorTimeout[0] = StratchRect.Center(-1f, 0.5f, _texDoorTimeout);
                    _rectDoorTimeout[1] = StratchRect.Center(.5f, 0.5f, _texDoorTimeout);
                    _rectDoorTimeout[2] = _rectDoorTimeout[0];
				}
			}
            #endregion
            _doorPosition += Time.deltaTime;
            _doorPosition = Mathf.Min(_doorPosition, _doorDuration);
            _doorL.transform.localPosition = EaseVector3.Out(_doorLOpeningPosition, _doorLClosingPosition, _doorDuration, _doorPosition);
            _doorR.transform.localPosition = EaseVector3.Out(_doorROpeningPosition, _doorRClosingPosition, _doorDuration, _doorPosition);
            if (!isTimeOut) {
				if(nextStageAvailable) _rectDoorNextStage[2] = EaseRect.Out(_rectDoorNextStage[0], _rectDoorNextStage[1], _doorDuration, _doorPosition);
                _rectDoorResume[2] = EaseRect.Out(_rectDoorResume[0], _rectDoorResume[1], _doorDuration, _doorPosition);
                _rectDoorGiveUp[2] = EaseRect.Out(_rectDoorGiveUp[0], _rectDoorGiveUp[1], _doorDuration, _doorPosition);
            }
            else {
                _rectDoorTimeout[2] = EaseRect.Out(_rectDoorTimeout[0], _rectDoorTimeout[1], _doorDuration, _doorPosition);
            }
            SetAmbientLightOfScene(EaseColor.Out(_stage.AmbientLight, _doorAmbientLight, _doorDuration, _doorPosition));
            SetMainLightOfScene(EaseColor.Out(_stage.MainLightColor, _doorMainLight, _doorDuration, _doorPosition), EaseFloat.Out(_stage.MainLightIntensity, _doorMainLightIntensity, _doorDuration, _doorPosition));
            SetReflectedLightOfScene(EaseColor.Out(_stage.ReflectedLightColor, _doorReflectLight, _doorDuration, _doorPosition), EaseFloat.Out(_stage.ReflectedLightIntensity, _doorReflectLightIntensity, _doorDuration, _doorPosition));
        }

		if (_texDoorTimeout && isTimeOut) {
            GUI.DrawTexture(_rectDoorTimeout[2], _texDoorTimeout);
		}

        // A paid next stage asks for confirmation, and an unpaid one shows its gold cost in place
        // of AAA; both answer through MoveNextStage.
        if (_texDoorNextStage && !isTimeOut && (nextStageAvailable) && StratchGUI.Button(_rectDoorNextStage[2], _texDoorNextStage) && !_isInGiveup) {
            _isInGiveup = true;
            if (PuzzleModel.Singleton.ClientData.IsPaidStage(_nextSI.SerialNo)) {
                OS.ShowDialog(DialogManager.GetSentence("NEXTSTAGE_TITLE"), DialogManager.GetSentence("NEXTSTAGE_DESC"), 
                    DialogManager.GetSentence("DIA-YES"), DialogManager.GetSentence("DIA-NO"), base.gameObject, "MoveNextStage");
            }
            else {
                string message = DialogManager.GetSentence("NEXTSTAGE_SHOP_DESC").Replace("AAA", _nextSI.RequiredGold.ToString());
                OS.ShowDialog(DialogManager.GetSentence("NEXTSTAGE_SHOP_TITLE"), message, 
                    DialogManager.GetSentence("DIA-YES"), DialogManager.GetSentence("DIA-NO"), base.gameObject, "MoveNextStage");
            }
        }
		// Resume turns back on what PushPause froze and restarts the door timer for opening.
		if (_texDoorResume && !isTimeOut && StratchGUI.Button(_rectDoorResume[2], _texDoorResume)) {
            PuzzleModel model = PuzzleModel.Singleton;
            model.Player_SetActivateAllSprings(true);
            model.Player_SetActivateAllReferees(true);
            model.Player_SetActivateAllAnimations(true);
            _doorPosition = 0f;
            _touchMode = TouchMode.OpeningAtPause;
            _doorL.audio.Play();
        }
		// Give up asks first; the answer arrives in GiveUp by name.
		if (_texDoorGiveUp && StratchGUI.Button(_rectDoorGiveUp[2], _texDoorGiveUp) && !_isInGiveup) {
            _isInGiveup = true;
            OS.ShowDialog(DialogManager.GetSentence("DIA-GIVEUP-TITLE"), DialogManager.GetSentence("DIA-GIVEUP-CONTENT"),
                DialogManager.GetSentence("DIA-YES"), DialogManager.GetSentence("DIA-NO"), base.gameObject, "GiveUp");
        }
        GUILayout.EndArea();
    }

    /// <summary>
    /// Dialog callback: on Yes, pays for the next stage once when it is affordable and unpaid,
    /// hands it to the card menu, saves and leaves; any answer clears _isInGiveup.
    /// </summary>
    public void MoveNextStage(string selectedButton) {
        if (selectedButton == "Yes" && _nextSI != null) {
			if (_nextSI.RequiredGold <= PuzzleModel.Singleton.ClientData.Gold && !PuzzleModel.Singleton.ClientData.IsPaidStage(_nextSI.SerialNo)) {
			    PuzzleModel.Singleton.ClientData.SetPaidStage(_nextSI.SerialNo);
                PuzzleModel.Singleton.ClientData.Gold -= _nextSI.RequiredGold;
                PuzzleModel.Singleton.SaveToFileForClientData();
            }
			SelectCardMenu2.SI = _nextSI;
			PuzzleModel.Singleton.ClientData.CurrentFloorNumber = _nextSI.FloorNumber;
            PuzzleModel.Singleton.SaveToFileForClientData();
			SelectCardMenu2.ClearMyCTSFlag = true;
            ReturnLevel = "SelectCardMenu";
            StartCoroutine(ExitToScene(0f));
            _touchMode = TouchMode.Idle;
            OS.LogEvent("PlayGiveUp", "StageNo", SI.FloorName() + "-" + SI.Number);
		}
        _isInGiveup = false;
    }

    /// <summary>
    /// Dialog callback: on Yes, leaves for the card menu, or back to the editor when launched from
    /// there; any answer clears _isInGiveup.
    /// </summary>
    public void GiveUp(string selectedButton) {
        if (selectedButton == "Yes") {
			if(!ReturnLevel.Equals("PuzzleManager"))
            	ReturnLevel = "SelectCardMenu";
            StartCoroutine(ExitToScene(0f));
            _touchMode = TouchMode.Idle;
            OS.LogEvent("PlayGiveUp", "StageNo", SI.FloorName() + "-" + SI.Number);
        }
        _isInGiveup = false;
    }

    /// <summary>
    /// Opens the doors: restores the stage lights at once and slides doors and buttons back out.
    /// Then it destroys the doors and clears the button textures, so the next pause reloads them
    /// and rebuilds their layout.
    /// </summary>
    private void OpeningDoorsOnGUI() {
		GUI.skin = SkinCustom;
		GUILayout.BeginArea(new Rect(0f, 0f, Screen.width, Screen.height));
        SetAmbientLightOfScene(_stage.AmbientLight);
        SetMainLightOfScene(_stage.MainLightColor, _stage.MainLightIntensity);
        SetReflectedLightOfScene(_stage.ReflectedLightColor, _stage.ReflectedLightIntensity);
        if (_doorPosition < _doorDuration) {
            _doorPosition += Time.deltaTime;
            _doorPosition = Mathf.Min(_doorPosition, _doorDuration);
            _doorL.transform.localPosition = EaseVector3.Out(_doorLClosingPosition, _doorLOpeningPosition, _doorDuration, _doorPosition);
            _doorR.transform.localPosition = EaseVector3.Out(_doorRClosingPosition, _doorROpeningPosition, _doorDuration, _doorPosition);
			if (_texDoorResume) { 
                _rectDoorResume[2] = EaseRect.Out(_rectDoorResume[1], _rectDoorResume[0], _doorDuration, _doorPosition);
                GUI.DrawTexture(_rectDoorResume[2], _texDoorResume);
            }
            if (_texDoorTimeout) {
                _rectDoorTimeout[2] = EaseRect.Out(_rectDoorTimeout[1], _rectDoorTimeout[0], _doorDuration, _doorPosition);
                GUI.DrawTexture(_rectDoorTimeout[2], _texDoorTimeout);
            }
			if (_texDoorGiveUp) { 
                _rectDoorGiveUp[2] = EaseRect.Out(_rectDoorGiveUp[1], _rectDoorGiveUp[0], _doorDuration, _doorPosition);
                GUI.DrawTexture(_rectDoorGiveUp[2], _texDoorGiveUp);
            }
        } 
        else {
            UnityEngine.Object.Destroy(_doorL);
            _doorL = null;
            UnityEngine.Object.Destroy(_doorR);
            _doorR = null;
            _texDoorNextStage = null;
            _texDoorGiveUp = null;
            _texDoorResume = null;
            _texDoorTimeout = null;
            // Resets the door timer for the next close.
            _doorPosition = 0f;
            _touchMode = TouchMode.Idle;
	    }
		GUILayout.EndArea();
    }

    /// <summary>
    /// After delaySecond, spawns one burst 10 units out at a random whole x from -3 to 2 and y from
    /// -5 to 4, then schedules the next burst 0.2 to 0.5 seconds later, so bursts repeat until the
    /// coroutines stop.
    /// </summary>
    private IEnumerator DoFireworksEffect(float delaySecond) {
        yield return new WaitForSeconds(delaySecond);
        if (!_fireEffect) {
            int kindOfEffect = UnityEngine.Random.Range(0, 5);
            _fireEffect = Resources.Load("Prefabs/Effect/FireworksEffect" + kindOfEffect, typeof(GameObject)) as GameObject;
        }
        GameObject effect = UnityEngine.Object.Instantiate(_fireEffect) as GameObject;
        effect.transform.parent = this.transform;
        effect.transform.localPosition = new Vector3(UnityEngine.Random.Range(-3, 3), UnityEngine.Random.Range(-5, 5), 10f);
        StartCoroutine(DoFireworksEffect(UnityEngine.Random.Range(0.2f, 0.5f)));
    }

    /// <summary>
    /// Rating dialog callback: Yes adds 350 gold, opens the store page for the build's market and
    /// stores yes for this stage; any other answer stores no, which stops the prompt from
    /// repeating.
    /// </summary>
    public void PostRate(string selectedButton) {
        if (selectedButton == "Yes") {
            PuzzleModel.Singleton.ClientData.Gold += 350;
            if (PuzzleModel.TypeOfMarket == TypeOfMarket.Tstore || 
                PuzzleModel.TypeOfMarket == TypeOfMarket.OllehMarket || 
                PuzzleModel.TypeOfMarket == TypeOfMarket.OZStore) {
                OS.ShowWebBrowser("http://m.tstore.co.kr/userpoc/mp.jsp?pid=YOUR_TSTORE_PRODUCT_ID");
            }
            else if (PuzzleModel.TypeOfMarket == TypeOfMarket.GooglePlay) {
                OS.ShowWebBrowser("market://details?id=YOUR_PACKAGE_ID");
            }
            else if (PuzzleModel.TypeOfMarket == TypeOfMarket.Nstore) {
                OS.ShowWebBrowser("market://details?id=YOUR_PACKAGE_ID");
            }
            else if (PuzzleModel.TypeOfMarket == TypeOfMarket.AppStore) {
                OS.ShowWebBrowser("https://itunes.apple.com/app/idYOUR_APP_ID");
            }
            PuzzleModel.Singleton.ClientData.SetUsedRateStage(SI.SerialNo, true);
        }
        else {
            PuzzleModel.Singleton.ClientData.SetUsedRateStage(SI.SerialNo, false);
        }
        PuzzleModel.Singleton.SaveToFileForClientData();
    }
}
