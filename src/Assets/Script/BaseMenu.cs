/*
 * Shared base for the game's menu scenes. It fades a full-screen black overlay and the master
 * volume in and out from OnGUI, loads scenes once the fade delay ends, keeps a static stack of
 * earlier scenes for back navigation, and draws the bottom icon bar and the score/gold/ranking
 * line. Awake loads the saved client user; if its number is zero it registers a new user with the
 * server and then fetches the player's ranking, otherwise it fetches the ranking only when none is
 * cached. Start loads client data and begins the fade in. Static fields (history, ranking, font,
 * fade duration) survive scene loads, so one menu's settings carry into the next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BaseMenu : MonoBehaviour
{
    /// <summary>
    /// Created by the first Start that finds it null. Because it is static, Leading and IsTyping
    /// set by one subclass stay in effect for every later menu.
    /// </summary>
    protected static BMFont _dialogFont = null;
    public bool IsFadeIn = true;
    public bool IsFadeOut = true;
    public GameObject Background;
    public GameObject BackgroundCamera;
    public AudioClip FadeOutClip;
    public AudioClip FadeInClip;

    /// <summary>
    /// OnGUI advances the fade only in FadeIn or FadeOut. Reaching the end of a fade switches to
    /// Idle, which freezes the overlay alpha.
    /// </summary>
    protected MenuMode _menuMode = MenuMode.None;
    protected uint _totalScore;
    /// <summary>
    /// Read in Awake, before Start reloads client data from file. The parameterless
    /// DrawMyScoreOnGUI shows this snapshot.
    /// </summary>
    protected uint _prefetchedProtectedGold;
	
	/// <summary>
	/// Back-navigation history shared by all menus. When it is empty, Escape offers to exit the app
	/// instead of going back.
	/// </summary>
	private static Stack<string> _stackSceneHistory = new Stack<string>();
    /// <summary>
    /// Static, so a duration passed to LoadScene also sets the fade in of the next scene and
    /// FadeDuration for every menu.
    /// </summary>
    private static float _fadeDuration = 0.7f;
    private bool _enterExit;
    /// <summary>
    /// Stops another menu's Awake from starting a second registration while one is in flight. Both
    /// callbacks clear it.
    /// </summary>
    private static bool _enterNewClientUser = false;
    private Texture _blackTexture;
    private float _fadeCurrentTime;
    /// <summary>
    /// Zero means fully transparent, and the overlay is then not drawn at all.
    /// </summary>
    private float _fadeAlpha;
    /// <summary>
    /// Built once from the resolution string and reused for the lifetime of the app.
    /// </summary>
    private static string _resourceLoadGUI = null;
    protected Texture _texBottomPanel;
    protected Rect _rectBottomPanel;
    protected Texture[] _texBackOrMoreGame = new Texture[2];
    protected Texture[] _texFreeGold = new Texture[2];
    protected Texture[] _texShop = new Texture[2];
    protected Texture[] _texRanking = new Texture[2];
    protected Texture[] _texOptions = new Texture[2];
    protected Rect _rectBackOrMoreGame;
    protected Rect _rectFreeGold;
    protected Rect _rectShop;
    protected Rect _rectRanking;
    protected Rect _rectOptions;
    /// <summary>
    /// Set when this scene starts a navigation, and never cleared here. It blocks further back or
    /// menu presses until the scene is replaced.
    /// </summary>
    private bool _isPushedIcon;
    /// <summary>
    /// Cached ranking shared across scenes. While it is null, "--" is shown.
    /// </summary>
    private static ClientTotalScore _myRanking = null;

    /// <summary>
    /// Overlay menus are not recorded, so going back from any of them returns to the last other
    /// scene. For example, Main then Shop then Ranking pushes only Main, so back from Ranking loads
    /// Main. Returns the stack size afterwards.
    /// </summary>
    public static int PushSceneHistory(string sceneName)
    {
        if (!sceneName.Equals("ShopMenu") && !sceneName.Equals("RankingMenu") && !sceneName.Equals("OptionsMenu"))
        {
            _stackSceneHistory.Push(sceneName);
        }
        return _stackSceneHistory.Count;
    }

	/// <summary>
	/// Stack.Pop throws InvalidOperationException when the stack is empty.
	/// </summary>
	public static string PopSceneHistory()
	{
        return _stackSceneHistory.Pop();
	}

    public static void ClearSceneHistory()
    {
        _stackSceneHistory.Clear();
    }

    public static int GetTouchCount()
    {
        if (Application.isEditor)
        {
            // In the editor the left mouse button stands in for a single touch, so the count is
            // only ever 0 or 1.
            return Input.GetMouseButton(0) ? 1 : 0;
        }
        else
        {
            return Input.touchCount;
        }
    }

    /// <summary>
    /// The index is ignored in the editor. On a device it must be below the touch count, or
    /// indexing Input.touches throws.
    /// </summary>
    public static Vector2 GetTouchPosition(int index = 0)
    {
        if (Application.isEditor)
        {
            Vector3 mousePos = Input.mousePosition;
            return new Vector2(mousePos.x, mousePos.y);
        }
        else
        {
            return Input.touches[index].position;
        }
    }

    protected void PrefetchProtectedGold()
    {
        _prefetchedProtectedGold = PuzzleModel.Singleton.ClientData.ProtectedGold;
    }

	protected virtual void Awake()
	{
        PrefetchProtectedGold();
        // The user must be loaded first so the ClientUserNo check sees the saved user.
        PuzzleModel.Singleton.LoadFromFileForClientUser();
        // A user number of zero means no server-assigned user yet.
        if (0 == PuzzleModel.Singleton.ClientUser.ClientUserNo && !_enterNewClientUser)
        {
            _enterNewClientUser = true;
            // On success the assigned user is saved, and the ranking can now be fetched because
            // the user number is nonzero.
            PuzzleObject.PostQueryProcess postProc = delegate(PuzzleObject thisObj)
            {
                PuzzleModel.Singleton.SaveToFileForClientUser();
                Debug.Log("NEW USER ID = " + PuzzleModel.Singleton.ClientUser.ID);

                if (null == _myRanking)
                {
                    FetchMyRanking();
                }
                _enterNewClientUser = false;
            };

            PuzzleObject.ErrorProcess errorProc = delegate(PuzzleObject thisObj, string errorMessage)
            {
                Debug.Log("ERROR FETCH NEW USER FROM SERVER.");
                _enterNewClientUser = false;
            };
            StartCoroutine(PuzzleModel.Singleton.ClientUser.QueryToServer("SaveClientUser", "SAVE NEW CLIENT USER.", postProc, errorProc));
        }
        else if (null == _myRanking)
        {
            FetchMyRanking();
        }
	}

	protected virtual void Start()
	{
        PuzzleModel.Singleton.LoadFromFileForClientData();
	    _totalScore = PuzzleModel.Singleton.ClientData.GetTotalStageScore();

        if (true == IsFadeIn)
        {
            StartFadeIn();
        }

        // A Unity object converts to false when it is null or destroyed.
        if (false == _blackTexture)
        {
            _blackTexture = Resources.Load("GUI2/black", typeof(Texture)) as Texture;
        }

        if (null != Background)
        {
            GUITexture guiTexture = Background.GetComponent<GUITexture>();
            if (guiTexture)
            {
                // Offsets the inset by half the screen so the texture is centered on its position
                // and covers the whole screen. For example, 640×960 gives (-320, -480, 640, 960).
                guiTexture.pixelInset = new Rect(-Screen.width / 2, -Screen.height / 2, Screen.width, Screen.height);
            }
        }

        if (null == _dialogFont)
        {
            _dialogFont = new BMFont(gameObject, PuzzleModel.Language(), PuzzleModel.GUIResolutionString);
            _dialogFont.IsTyping = false;
        }
	}

    protected virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Application.loadedLevelName.Equals("PuzzlePlayer"))
            {
                //Nothing To do
            }
            else
            {
                // An empty history means this is a root scene, so a confirm-exit dialog is shown;
                // TerminateNow receives the answer.
                if (0 == _stackSceneHistory.Count)
                {
                    // Prevents stacking several exit dialogs while one is open.
                    if (false == _enterExit)
                    {
                        _enterExit = true;
                        OS.ShowDialog(DialogManager.GetSentence("DIA-EXIT-TITLE"), DialogManager.GetSentence("DIA-EXIT-CONTENT"),
                            DialogManager.GetSentence("DIA-YES"), DialogManager.GetSentence("DIA-NO"), gameObject, "TerminateNow");
                    }
                }
                else
                {
                    if (false == _isPushedIcon)
                    {
                        _PushBackScene();
                    }
                }
            }
        }
    }
	
	/// <summary>
	/// For example, "Common_BottomIcon_Shop" loads from "GUI2/" + resolution string +
	/// "/Common_BottomIcon_Shop". Resources.Load yields null when nothing is found.
	/// </summary>
	public static Texture LoadTexture(string textureName)
	{
		if (null == _resourceLoadGUI)
		{
			_resourceLoadGUI = "GUI2/" + PuzzleModel.GUIResolutionString + "/";
		}
		return Resources.Load(_resourceLoadGUI + textureName, typeof(Texture)) as Texture;
	}

    /// <summary>
    /// Chooses by GUI width truncated to int. Widths 640 and 320 pick the first value, 768 the
    /// second, and any other width the third.
    /// </summary>
    public static T GetResolution<T>(T r640x960, T r768x1024, T etc)
    {
        switch ((int)PuzzleModel.GUIResolution.x)
        {
        case 640: case 320: return r640x960;
        case 768: return r768x1024;
        default: return etc;
        }
    }
	
	/// <summary>
	/// Called by name through the dialog. Only "Yes" exits; the flag is cleared so Escape can open
	/// the dialog again.
	/// </summary>
	private void TerminateNow(string message)
	{
        if ("Yes" == message)
        {
            OS.TerminatePuzzle();
        }
        _enterExit = false;
	}
    
    /// <summary>
    /// The fade advances by Time.deltaTime on every OnGUI event, including layout and input events,
    /// not once per frame.
    /// </summary>
    protected virtual void OnGUI()
    {
        if (MenuMode.FadeIn == _menuMode)
        {
            FadeIn();
        }
        else if (MenuMode.FadeOut == _menuMode)
        {
            FadeOut();
        }

        // GUI.color alpha sets the overlay opacity. Subclasses call this after their own drawing,
        // so the overlay covers them.
        if (0.0f != _fadeAlpha)
        {
            GUI.color = new Color(_fadeAlpha, _fadeAlpha, _fadeAlpha, _fadeAlpha);
            GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), _blackTexture);
        }

        if (PuzzleModel.IsDebugging)
        {
            GUI.Label(new Rect(5.0f, Screen.height - 20, Screen.width, 20), "DEBUGGING MODE");
        }
    }

    /// <summary>
    /// Returns the static duration, which is the last value any menu passed to LoadScene (initially
    /// 0.7).
    /// </summary>
    public float FadeDuration
    {
        get { return _fadeDuration; }
    }
    
	protected void PlayFadeInAudio()
	{
		// Does nothing if there is no main camera, no AudioSource on it, or no clip assigned.
		if (null != Camera.main && null != Camera.main.audio && null != FadeInClip)
		{
			Camera.main.audio.clip = FadeInClip;
			Camera.main.audio.loop = false;
			Camera.main.audio.Play();
		}
	}

    protected void StartFadeIn()
    {
        PlayFadeInAudio();

        _fadeCurrentTime = 0f;
        _menuMode = MenuMode.FadeIn;
    }

    private void FadeIn()
    {
        _fadeCurrentTime += Time.deltaTime;
        // Time is clamped to the duration and the mode goes Idle. This call still computes alpha
        // at the end time, and that value then stays fixed.
        if (_fadeDuration <= _fadeCurrentTime)
        {
            _fadeCurrentTime = _fadeDuration;
            _menuMode = MenuMode.Idle;
        }
        // Fade in uses one minus the eased value and fade out uses the eased value itself, so the
        // two run in opposite directions over the same duration.
        _fadeAlpha = 1.0f - EaseFloat.In(0.0f, 1.0f, _fadeDuration, _fadeCurrentTime);
        // Volume follows the overlay: the model's full volume when transparent, silence when fully
        // black.
        AudioListener.volume = (1.0f - _fadeAlpha) * PuzzleModel.Singleton.Volumn;
    }

	private void FadeOut()
	{
		_fadeCurrentTime += Time.deltaTime;
		if (_fadeDuration <= _fadeCurrentTime)
		{
			_fadeCurrentTime = _fadeDuration;
			_menuMode = MenuMode.Idle;
		}
		_fadeAlpha = EaseFloat.In(0.0f, 1.0f, _fadeDuration, _fadeCurrentTime);
        AudioListener.volume = (1.0f - _fadeAlpha) * PuzzleModel.Singleton.Volumn;
	}

	protected void PlayFadeOutAudio()
	{
		if (null != Camera.main && null != Camera.main.audio && null != FadeOutClip)
		{
			Camera.main.audio.clip = FadeOutClip;
			Camera.main.audio.loop = false;
			Camera.main.audio.Play();
		}
	}

    protected void StartFadeOut()
    {
        PlayFadeOutAudio();
        
		_fadeCurrentTime = 0.0f;
		_menuMode = MenuMode.FadeOut;
    }

	private IEnumerator _LoadScene(string levelName)
	{
		// WaitForSeconds uses scaled time. The load happens after this delay even when IsFadeOut
		// is false and no fade runs.
		yield return new WaitForSeconds(_fadeDuration);
		Application.LoadLevel(levelName);
	}

	protected void LoadScene(string levelName, float fadeDuration = 0.7f)
	{
        // Set before the fade and the coroutine start, so both use the same duration.
        _fadeDuration = fadeDuration;
        if (true == this.IsFadeOut)
        {
            StartFadeOut();
        }
		StartCoroutine(_LoadScene(levelName));
	}

    public void ChargeFreeGold(string strGold)
    {
        try
        {
            // Non-numeric, negative or too-large text makes Convert throw; the error is logged and
            // gold stays unchanged.
            uint revGold = System.Convert.ToUInt32(strGold);
            PuzzleModel.Singleton.ClientData.Gold += revGold;
            PuzzleModel.Singleton.SaveToFileForClientData();
        }
        catch (System.Exception e)
        {
            Debug.Log("Error Msg." + e.Message);
        }
    }

	/// <summary>
	/// Must run before DrawBottomIcon. Index 0 holds the normal texture and index 1 the alternate
	/// one. Icons sit at marginX + overSpace × k; at width 640 that gives 0.13, 0.315, 0.5, 0.685
	/// and 0.87, symmetric around the center.
	/// </summary>
	protected void InitBottomIcon(bool isBack = true)
	{
		_texBottomPanel = LoadTexture("Common_BottomIcon_Panel");
		_rectBottomPanel = StratchRect.Bottom(0.5f, 1, _texBottomPanel);
		float marginX = GetResolution(0.13f, 0.152f, 0.125f);
        float marginY = 0.996f;
		float overSpace = GetResolution(0.185f, 0.173f, 0.189f);

        if (isBack)
        {
            _texBackOrMoreGame[0] = LoadTexture("Common_BottomIcon_Back");
            _texBackOrMoreGame[1] = LoadTexture("Common_BottomIcon_Back1");
            _rectBackOrMoreGame = StratchRect.Bottom(marginX, marginY, _texBackOrMoreGame[0]);
        }
        else
        {
            _texBackOrMoreGame[0] = LoadTexture("Common_BottomIcon_MoreGame");
            _texBackOrMoreGame[1] = LoadTexture("Common_BottomIcon_MoreGame1");
            _rectBackOrMoreGame = StratchRect.Bottom(marginX, marginY, _texBackOrMoreGame[0]);
        }
        
        _texFreeGold[0] = LoadTexture("Common_BottomIcon_FreeGold");
        _texFreeGold[1] = LoadTexture("Common_BottomIcon_FreeGold1");
        _rectFreeGold = StratchRect.Bottom(marginX + overSpace, marginY, _texFreeGold[0]);

        _texShop[0] = LoadTexture("Common_BottomIcon_Shop");
        _texShop[1] = LoadTexture("Common_BottomIcon_Shop1");
        _rectShop = StratchRect.Bottom(marginX + overSpace * 2, marginY, _texShop[0]);

		_texRanking[0] = LoadTexture("Common_BottomIcon_Ranking");
		_texRanking[1] = LoadTexture("Common_BottomIcon_Ranking1");
		_rectRanking = StratchRect.Bottom(marginX + overSpace * 3, marginY, _texRanking[0]);

        _texOptions[0] = LoadTexture("Common_BottomIcon_Option");
        _texOptions[1] = LoadTexture("Common_BottomIcon_Option1");
        _rectOptions = StratchRect.Bottom(marginX + overSpace * 4, marginY, _texOptions[0]);
	}

    private void _PushBackScene()
    {
        // Flagged before popping, so a second press cannot pop and load again.
        _isPushedIcon = true;
        string sceneName = PopSceneHistory();
        LoadScene(sceneName);
        Debug.Log("Load " + sceneName);
    }

    /// <summary>
    /// Call from OnGUI after InitBottomIcon, passing the same isBack. Returns true once any
    /// navigation has started in this scene, including one from an earlier frame.
    /// </summary>
    protected bool DrawBottomIcon(bool isBack = true)
	{
        string loadedLevelName = Application.loadedLevelName;

		GUI.DrawTexture(_rectBottomPanel, _texBottomPanel);
        if (StratchGUI.Button(_rectBackOrMoreGame, _texBackOrMoreGame[0], _texBackOrMoreGame[1]))
        {
            if (false == _isPushedIcon)
            {
                if (isBack)
                {
                    _PushBackScene();
                }
                else
                {
                    MoreGame();
                    OS.LogEvent("MoreGame");
                }
            }
        }
        // Free gold is not blocked by _isPushedIcon. Without a network connection it shows a
        // one-button notice handled by DummyMethod.
        if (StratchGUI.Button(_rectFreeGold, _texFreeGold[0], _texFreeGold[1]))
        {
            if (false == OS.IsConnectedNetwork())
            {
                OS.ShowDialog(DialogManager.GetSentence("CHECK_NOTICE"), DialogManager.GetSentence("CHECK_CONNECTION"),
                    DialogManager.GetSentence("DIA-YES"), gameObject, "DummyMethod");
            }
            else
            {
                OS.ShowFreeGold(gameObject, "ChargeFreeGold");
            }
        }
        // On the screen the icon leads to, both textures are the normal one and the press is
        // ignored. Otherwise the current scene is pushed so back returns here, unless it is an
        // overlay menu.
        if (StratchGUI.Button(_rectShop, _texShop[0], ("ShopMenu" == loadedLevelName ? _texShop[0] : _texShop[1])) && false == _isPushedIcon && "ShopMenu" != loadedLevelName)
        {
            _isPushedIcon = true;
            PushSceneHistory(loadedLevelName);
            LoadScene("ShopMenu");
            Debug.Log("Load ShopMenu");
        }
		if (StratchGUI.Button(_rectRanking, _texRanking[0], ("RankingMenu" == loadedLevelName ? _texRanking[0] : _texRanking[1])) && false == _isPushedIcon && "RankingMenu" != loadedLevelName)
		{
            _isPushedIcon = true;
            PushSceneHistory(loadedLevelName);
			LoadScene("RankingMenu");
			Debug.Log("Load RankingMenu");
		}
        if (StratchGUI.Button(_rectOptions, _texOptions[0], ("OptionsMenu" == loadedLevelName ? _texOptions[0] : _texOptions[1])) && false == _isPushedIcon && "OptionsMenu" != loadedLevelName)
        {
            _isPushedIcon = true;
            PushSceneHistory(loadedLevelName);
            LoadScene("OptionsMenu");
            Debug.Log("Load OptionsMenu");
        }
        return _isPushedIcon;
	}

    protected void MoreGame()
    {
        string url = string.Empty;
        // A market not listed here leaves url empty, and that empty value is still passed on.
        switch (PuzzleModel.TypeOfMarket)
        {
        case TypeOfMarket.Tstore:
            url = "http://m.gamestudio.example?lang=kor&game=40&svr_code=1";
            break;
        case TypeOfMarket.OllehMarket:
            url = "http://m.gamestudio.example?lang=kor&game=40&svr_code=2";
            break;
        case TypeOfMarket.OZStore:
            url = "http://m.gamestudio.example?lang=kor&game=40&svr_code=3";
            break;
        case TypeOfMarket.GooglePlay:
            if (PuzzleModel.Language().Equals("Korean"))
            {
                url = "http://m.gamestudio.example?lang=kor&game=40&svr_code=4";
            }
            else
            {
                url = "http://m.gamestudio.example?lang=eng&game=10";
            }
            break;
        case TypeOfMarket.AppStore:
            if (PuzzleModel.Language().Equals("Korean"))
            {
                url = "http://m.gamestudio.example?lang=kor&game=28";
            }
            else
            {
                url = "http://m.gamestudio.example?lang=eng&game=36";
            }
            break;
        }
        OS.ShowWebBrowser(url);
    }

    protected ClientTotalScore GetMyCTS()
    {
        return _myRanking;
    }

    protected void ClearMyCTS()
    {
        _myRanking = null;
    }

    protected void FetchMyRanking()
    {
        // Cleared first so "--" shows until the reply arrives. It stays null if the user number is
        // zero or the query fails.
        _myRanking = null;
        if (0u < PuzzleModel.Singleton.ClientUser.ClientUserNo)
        {
            ClientTotalScore cts = new ClientTotalScore();
            cts.ClientUserNo = PuzzleModel.Singleton.ClientUser.ClientUserNo;
            cts.ID = PuzzleModel.Singleton.ClientUser.ID;
            cts.SlotNo = PuzzleModel.Singleton.ClientSlotNo;

            PuzzleObject.PostQueryProcess postProc = delegate(PuzzleObject thisObj)
            {
                ClientTotalScore rankingCTS = thisObj as ClientTotalScore;
                _myRanking = rankingCTS;
                Debug.Log("TOTALRANKING FROM SERVER = " + rankingCTS.TotalRanking);
            };

            PuzzleObject.ErrorProcess errorProc = delegate(PuzzleObject thisObj, string errorMessage)
            {
                //Nothing to do..
            };
            StartCoroutine(cts.QueryToServer("LoadClientTotalRanking", "FETCH RECORD FROM SERVER.", postProc, errorProc));
        }
    }

    protected void DrawMyScoreOnGUI()
    {
        DrawMyScoreOnGUI(_prefetchedProtectedGold);
    }

    protected void DrawMyScoreOnGUI(uint gold)
    {
        float scoreX = GetResolution(0.137f, 0.180f, 0.090f);
        float goldX = GetResolution(0.465f, 0.470f, 0.445f);
        float rankingX = GetResolution(0.770f, 0.740f, 0.785f);
        float centerY = GetResolution(0.1255f, 0.1247f, 0.1246f);
        // A format of only '#' characters renders zero as an empty string, so zero is handled as
        // "0" explicitly. For example, 1234567 renders as "1,234,567".
        _dialogFont.DrawLeftStringOnGUI(scoreX, centerY, (_totalScore != 0) ? string.Format("{0:###,###,###,###,###,###,###}", (int)_totalScore) : "0", 0, true);
        _dialogFont.DrawLeftStringOnGUI(goldX, centerY, (gold != 0) ? string.Format("{0:###,###,###,###,###,###,###}", gold) : "0", 0, true);
        _dialogFont.DrawLeftStringOnGUI(rankingX, centerY, (null == _myRanking) ? "--" : string.Format("{0:###,###,###,###,###,###,###}", _myRanking.TotalRanking), 0, true);
    }

    /// <summary>
    /// Callback target for dialogs that need no action.
    /// </summary>
    public void DummyMethod(string message)
    {
        //Nothing to do..
    }
}
