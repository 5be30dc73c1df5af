/*
 * Ranking screen with two views chosen by the static _mode. Mode 0 pages through score rankings 10
 * rows at a time, and mode 1 pages through hall-of-fame rankings 13 at a time. Each fetch method
 * first clears its cached list, then a server query coroutine fills it through a callback. While
 * the list is null, OnGUI shows a blinking loading message. OnGUI also draws the player's own row
 * and the paging and view-toggle buttons. It also handles renaming through the touch keyboard: the
 * typed ID is filtered, stored on the client user, saved to the server and written to file. _mode
 * and both lists are static, so the last view chosen is shown again when the scene is re-entered.
 */
using UnityEngine;
using System.Text;

public class RankingMenu2 : BaseMenu
{
    public GUISkin SkinCustom;

    /// <summary>
    /// One page size for each view; the offsets move by these amounts when the player changes page.
    /// </summary>
    private readonly uint _rankingPageNum = 10;
    private uint _rankingOffset;
    /// <summary>
    /// A null value means the page is still loading or the query failed. OnGUI treats null as "show
    /// the loading text", and the paging buttons ignore clicks while it is null.
    /// </summary>
    private static ClientTotalScoreList _rankings;

    private readonly uint _hallOfFamePageNum = 13;
    private uint _hallOfFameOffset;
    private static ClientTotalScoreList _hallOfFameRankings;

    /// <summary>
    /// This is the text shown while a list is null. The error callbacks replace it with the
    /// connection message, so a failed query shows that message instead of the loading text.
    /// </summary>
    private string _strLoadingFromServer = string.Empty;
    private string _strNoScore = string.Empty;

    private Texture[] _texChangeRanking = new Texture[2];
    private Texture _texBottomBackground;
    private Rect _rectBottomBackground;
    private Texture _texID;
    private Rect _rectID;

    private Texture _texIDBoard;
    private Rect _rectIDBoard;
    private Rect _IDRect;

    private Rect _rectChangeRanking;

    private TouchScreenKeyboard _keyboard;

    private string _ID = string.Empty;
    /// <summary>
    /// This only grows on Repaint events and drives the one-second blink of the loading text.
    /// </summary>
    private float _playTime;

    private bool _isBacking = false;
    /// <summary>
    /// While true, OnGUI draws the ID board and reads the touch keyboard each call. Clearing it
    /// drops the keyboard reference.
    /// </summary>
    private bool _isIDBoard = false;

    private Texture _texDialogPrevIcon;
    private Rect _rectDialogPrevIcon;
    private Texture _texDialogNextIcon;
    private Rect _rectDialogNextIcon;

    /// <summary>
    /// 0 shows score rankings and 1 shows the hall of fame. Because it is static, it survives scene
    /// reloads; Awake and Start both read it to decide what to fetch and draw.
    /// </summary>
    private static int _mode = 0;

    // fetch rankings
    private void FetchRankings()
    {
        // The list is cleared before the query starts, so OnGUI shows the loading state until
        // postQuery stores the result. The cast gives null if the result is not a
        // ClientTotalScoreList.
        _rankings = null;
        ClientTotalScoreList clientTotalScoreList = new ClientTotalScoreList();
        clientTotalScoreList.Offset = _rankingOffset;
        clientTotalScoreList.PageNum = _rankingPageNum;
        PuzzleObject.PostQueryProcess postQuery = delegate(PuzzleObject thisObj)
        {
            _rankings = thisObj as ClientTotalScoreList;
            if (_rankings != null)
            {
                Debug.Log("TOTALRANKING COUNT FROM SERVER = " + _rankings.Count());
            }
        };
        PuzzleObject.ErrorProcess errorOccurred = delegate(PuzzleObject thisObj, string errorMessage)
        {
            Debug.Log(errorMessage);
            _strLoadingFromServer = DialogManager.GetSentence("CHECK_CONNECTION");
        };

        StartCoroutine(clientTotalScoreList.QueryToServer("LoadClientTotalScoreRankingList", "FETCH RECORDS FROM SERVER.", postQuery, errorOccurred));
    }

    /// <summary>
    /// Same flow as FetchRankings, but for the hall of fame, using its own offset, page size of 13,
    /// query name and cached list.
    /// </summary>
    private void FetchHallOfFameRankings()
    {
        _hallOfFameRankings = null;
        ClientTotalScoreList clientTotalScoreList = new ClientTotalScoreList();
        clientTotalScoreList.Offset = _hallOfFameOffset;
        clientTotalScoreList.PageNum = _hallOfFamePageNum;
        PuzzleObject.PostQueryProcess postQuery = delegate(PuzzleObject thisObj)
        {
            _hallOfFameRankings = thisObj as ClientTotalScoreList;
            if (_hallOfFameRankings != null)
            {
                Debug.Log("TOTALRANKING COUNT FROM SERVER = " + _hallOfFameRankings.Count());
            }
        };
        PuzzleObject.ErrorProcess errorOccurred = delegate(PuzzleObject thisObj, string errorMessage)
        {
            Debug.Log(errorMessage);
            _strLoadingFromServer = DialogManager.GetSentence("CHECK_CONNECTION");
        };

        StartCoroutine(clientTotalScoreList.QueryToServer("LoadHallOfFameRankingList", "FETCH HALL OF FAME RECORDS FROM SERVER.", postQuery, errorOccurred));
    }

   protected override void Awake()
    {
        base.Awake();

        // The offsets and cached lists are reset on every scene entry, so each visit starts again
        // at the first page of the current mode.
        _rankingOffset = 0;
        _hallOfFameOffset = 0;
        _rankings = null;
        _hallOfFameRankings = null;

        _strNoScore = DialogManager.GetSentence("NOSCORE");

        // Without a network only the connection message is set and no query runs. The list stays
        // null, so OnGUI shows that message blinking.
        if (OS.IsConnectedNetwork())
        {
            _strLoadingFromServer = DialogManager.GetSentence("LOADINGFROMSERVER");
            if (_mode == 0)
                FetchRankings();
            else
                FetchHallOfFameRankings();
            FetchMyRanking();
        }
        else
        {
            _strLoadingFromServer = DialogManager.GetSentence("CHECK_CONNECTION");
        }
        OS.LogEvent("Ranking");
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        _dialogFont = new BMFont(gameObject, PuzzleModel.Language(), PuzzleModel.GUIResolutionString);
        _dialogFont.IsTyping = false;
        _dialogFont.Leading = 0;

        InitBottomIcon(true);

        // This background is also reassigned on every OnGUI call from _mode, so a view toggle
        // shows the right background immediately.
        if (_mode == 0)
            Background.guiTexture.texture = LoadTexture("RankingMenu_ScoreRanking_BackGroundPlate");
        else
            Background.guiTexture.texture = LoadTexture("RankingMenu_HallOfFame_BackGroundPlate");

        _texBottomBackground = LoadTexture("Common_BottomGears");
        _rectBottomBackground = StratchRect.BottomByFixedScale(0.5f, 1.0f, _texBottomBackground);

        _texID = LoadTexture("RankingMenu_Button_ChangeName");
        // GetResolution picks one of three placements, and the same pattern is used for every rect
        // and coordinate below.
        _rectID = GetResolution<Rect>(StratchRect.CenterByFixedScale(0.55f, 0.848f, _texID), StratchRect.CenterByFixedScale(0.551f, 0.847f, _texID), StratchRect.CenterByFixedScale(0.56f, 0.858f, _texID));

        _ID = PuzzleModel.Singleton.ClientUser.ID;
        
        _texChangeRanking[0] = LoadTexture("RankingMenu_Button_HonorBoard");
        _texChangeRanking[1] = LoadTexture("RankingMenu_Button_Ranking");
        // This rect is sized from the button texture for the mode at Start time. Index 0 (shown in
        // mode 0) is the button for the hall-of-fame view, and index 1 is the button for the
        // ranking view.
        _rectChangeRanking = GetResolution<Rect>(StratchRect.CenterByFixedScale(0.45f, 0.848f, (_mode == 0) ? _texChangeRanking[0] : _texChangeRanking[1]),
                         StratchRect.CenterByFixedScale(0.449f, 0.847f, (_mode == 0) ? _texChangeRanking[0] : _texChangeRanking[1]),
                         StratchRect.CenterByFixedScale(0.44f, 0.858f, (_mode == 0) ? _texChangeRanking[0] : _texChangeRanking[1]));

        _texIDBoard = LoadTexture("RankingMenu_ChangeID");
        _rectIDBoard = GetResolution<Rect>(StratchRect.Top(0.5f, 0.098f, _texIDBoard), StratchRect.Top(0.5f, 0.09615f, _texIDBoard), StratchRect.Top(0.5f, 0.0964f, _texIDBoard));

        _texDialogPrevIcon = LoadTexture("RankingMenu_Button_PreviousBoard");
        _rectDialogPrevIcon = GetResolution<Rect>(StratchRect.CenterByFixedScale(0.28f, 0.848f, _texDialogPrevIcon), StratchRect.CenterByFixedScale(0.29000002f, 0.847f, _texDialogPrevIcon), StratchRect.CenterByFixedScale(0.25f, 0.858f, _texDialogPrevIcon));

        _texDialogNextIcon = LoadTexture("RankingMenu_Button_NextBoard");
        _rectDialogNextIcon = GetResolution<Rect>(StratchRect.CenterByFixedScale(0.72f, 0.848f, _texDialogNextIcon), StratchRect.CenterByFixedScale(0.71f, 0.847f, _texDialogNextIcon), StratchRect.CenterByFixedScale(0.75f, 0.858f, _texDialogNextIcon));
    }

    protected override void OnGUI ()
    {
        int i;

        // OnGUI runs several times per frame, once for each event. Counting time only on Repaint
        // adds deltaTime once per frame.
        if (Event.current.type == EventType.Repaint) _playTime += Time.deltaTime;

        GUI.skin = SkinCustom;
        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));

        if (_mode == 0)
            Background.guiTexture.texture = LoadTexture("RankingMenu_ScoreRanking_BackGroundPlate");
        else
            Background.guiTexture.texture = LoadTexture("RankingMenu_HallOfFame_BackGroundPlate");

        GUI.DrawTexture(_rectBottomBackground, _texBottomBackground);

        ClientTotalScore myCTS = GetMyCTS();

        if (_mode == 0)
        {
            // While the list is null the button is still drawn so the layout stays the same, but
            // the inner check ignores clicks until a page has loaded. Going back is allowed only
            // when the loaded page's Offset is above 0.
            if (_rankings == null || 0 < _rankings.Offset)
            {
                if (StratchGUI.Button(_rectDialogPrevIcon, _texDialogPrevIcon))
                {
                    if (_rankings != null && 0 < _rankings.Offset && !_isBacking)
                    {
                        _rankings = null;
                        _rankingOffset -= _rankingPageNum;
                        FetchRankings();
                        Camera.main.audio.clip = FadeOutClip;
                        Camera.main.audio.Play();
                    }
                }
            }

            // Next is offered while the loaded page does not reach TotalCount. For example, with
            // Offset 20, PageNum 10 and TotalCount 35, 30 < 35, so the next request uses offset
            // 30. From there, 40 < 35 is false and the button is hidden.
            if (_rankings == null || _rankings.Offset + _rankings.PageNum < _rankings.TotalCount)
            {
                if (StratchGUI.Button(_rectDialogNextIcon, _texDialogNextIcon))
                {
                    if (_rankings != null && _rankings.Offset + _rankings.PageNum < _rankings.TotalCount && !_isBacking)
                    {
                        _rankings = null;
                        _rankingOffset += _rankingPageNum;
                        FetchRankings();
                        Camera.main.audio.clip = FadeOutClip;
                        Camera.main.audio.Play();
                    }
                }
            }

            float rankX = GetResolution<float>(0.15f, 0.185f, 0.13f);
            float idX = GetResolution<float>(0.26f, 0.285f, 0.245f);
            float scoreX = GetResolution<float>(0.88f, 0.83f, 0.9f);
            // The player's own row is drawn above the list at a fixed Y, separate from the paged
            // rows.
            float myRowY = GetResolution<float>(0.197f, 0.195f, 0.203f);

            if (myCTS != null)
            {
                _dialogFont.DrawCenterStringOnGUI(rankX, myRowY, myCTS.TotalRanking.ToString());
                _dialogFont.DrawLeftStringOnGUI(idX, myRowY, myCTS.ID);
                // This pattern uses only # digits with group separators, so 1234567 prints as
                // "1,234,567" and a score of 0 prints as an empty string.
                _dialogFont.DrawRightStringOnGUI(scoreX, myRowY, string.Format("{0:###,###,###,###,###,###,###}", myCTS.Score));
            }

            if (_rankings != null)
            {
                for (i = 0; i < _rankings.Count(); ++i)
                {
                    ClientTotalScore cts = _rankings[i];
                    if (myCTS != null)
                    {
                        // Rows belonging to the player take the player's ID from myCTS, so a
                        // rename shows in the list without fetching it again.
                        if (cts.ClientUserNo == myCTS.ClientUserNo)
                            cts.ID = myCTS.ID;
                    }

                    // Each row moves down by a fixed step; with the first placement, row 3 sits at
                    // 0.324 + 0.05 * 3 = 0.474 of the screen height.
                    float rowY = GetResolution<float>(0.324f + 0.05f * i, 0.323f + 0.0505f * i, 0.33f + 0.0505f * i);

                    _dialogFont.DrawCenterStringOnGUI(rankX, rowY, cts.TotalRanking.ToString());
                    _dialogFont.DrawLeftStringOnGUI(idX, rowY, cts.ID);
                    _dialogFont.DrawRightStringOnGUI(scoreX, rowY, string.Format("{0:###,###,###,###,###,###,###}", cts.Score));
                }
            }
            else
            {
                // The text shows during even whole seconds of _playTime and is hidden during odd
                // ones, giving a one-second blink.
                if ((int)_playTime % 2 == 0)
                {
                    _dialogFont.DrawCenterStringOnGUI(0.5f, 0.55f, _strLoadingFromServer);
                }
            }
        }
        else
        {
            if (_hallOfFameRankings == null || 0 < _hallOfFameRankings.Offset)
            {
                if (StratchGUI.Button(_rectDialogPrevIcon, _texDialogPrevIcon))
                {
                    if (_hallOfFameRankings != null && 0 < _hallOfFameRankings.Offset && !_isBacking)
                    {
                        _hallOfFameRankings = null;
                        _hallOfFameOffset -= _hallOfFamePageNum;
                        FetchHallOfFameRankings();
                        Camera.main.audio.clip = FadeOutClip;
                        Camera.main.audio.Play();
                    }
                }
            }

            if (_hallOfFameRankings == null || _hallOfFameRankings.Offset + _hallOfFameRankings.PageNum < _hallOfFameRankings.TotalCount)
            {
                if (StratchGUI.Button(_rectDialogNextIcon, _texDialogNextIcon))
                {
                    if (_hallOfFameRankings != null && _hallOfFameRankings.Offset + _hallOfFameRankings.PageNum < _hallOfFameRankings.TotalCount && !_isBacking)
                    {
                        _hallOfFameRankings = null;
                        _hallOfFameOffset += _hallOfFamePageNum;
                        FetchHallOfFameRankings();
                        Camera.main.audio.clip = FadeOutClip;
                        Camera.main.audio.Play();
                    }
                }
            }

            if (_hallOfFameRankings != null)
            {
                // An empty hall-of-fame page shows the no-score text. The score-ranking view has
                // no such branch and simply draws no rows.
                if (_hallOfFameRankings.Count() <= 0)
                {
                    _dialogFont.DrawCenterStringOnGUI(0.5f, 0.5f, _strNoScore);
                }
                else
                {
                    for (i = 0; i < _hallOfFameRankings.Count(); ++i)
                    {
                        ClientTotalScore cts = _hallOfFameRankings[i];
                        if (myCTS != null)
                        {
                            if (cts.ClientUserNo == myCTS.ClientUserNo)
                                cts.ID = myCTS.ID;
                        }

                        float rankX = GetResolution<float>(0.15f, 0.185f, 0.12f);
                        float idX = GetResolution<float>(0.26f, 0.285f, 0.23f);
                        float scoreX = GetResolution<float>(0.88f, 0.83f, 0.91f);
                        float rowY = GetResolution<float>(0.192f + 0.0485f * i, 0.1949f + 0.0485f * i, 0.202f + 0.0485f * i);

                        _dialogFont.DrawCenterStringOnGUI(rankX, rowY, cts.TotalRanking.ToString());
                        _dialogFont.DrawLeftStringOnGUI(idX, rowY, cts.ID);
                        _dialogFont.DrawRightStringOnGUI(scoreX, rowY, string.Format("{0:###,###,###,###,###,###,###}", cts.Score));
                    }
                }
            }
            else
            {
                if ((int)_playTime % 2 == 0)
                {
                    _dialogFont.DrawCenterStringOnGUI(0.5f, 0.5f, _strLoadingFromServer);
                }
            }
        }
        
        if (StratchGUI.Button(_rectChangeRanking, (_mode == 0) ? _texChangeRanking[0] : _texChangeRanking[1]))
        {
            if (OS.IsConnectedNetwork())
            {
                // Toggling fetches only when the target view's cached list is null, so a page
                // already loaded is shown again with its current offset.
                _mode = (_mode == 0) ? 1 : 0;
                if (_mode == 0 && _rankings == null)
                    FetchRankings();
                else if (_mode == 1 && _hallOfFameRankings == null)
                    FetchHallOfFameRankings();
            }
            else
            {
                OS.ShowDialog(DialogManager.GetSentence("CHECK_NOTICE"), DialogManager.GetSentence("CHECK_CONNECTION"), DialogManager.GetSentence("DIA-YES"), gameObject, "DummyMethod");
            }
            Camera.main.audio.clip = FadeOutClip;
            Camera.main.audio.Play();
        }

        // Change ID button
        if (StratchGUI.Button(_rectID, _texID))
        {
            PlayFadeOutAudio();
            _isIDBoard = true;

            // Init ID with there is a ID at device.
            _keyboard = TouchScreenKeyboard.Open(PuzzleModel.Singleton.ClientUser.ID, TouchScreenKeyboardType.ASCIICapable);

            Camera.main.audio.clip = FadeOutClip;
            Camera.main.audio.Play();
        }

        // Change ID at keyboard typing.
        if (_isIDBoard)
        {
            GUI.DrawTexture(_rectIDBoard, _texIDBoard);
            
            StringBuilder changeID = new StringBuilder();
            char c;

            // The keyboard text is filtered again on every call: it is trimmed, characters other
            // than ASCII letters, digits and '_' are dropped, and anything past 16 characters is
            // cut off. For example, " ab c-d_9 " becomes "abcd_9".
            string typingID = _keyboard.text.Trim();
            for (int k = 0; k < typingID.Length; ++k)
            {
                c = typingID[k];
                if (('a' <= c && c <= 'z') || ('A' <= c && c <= 'Z') || ('0' <= c && c <= '9') || c == '_')
                {
                    if (changeID.Length < 16)
                    {
                        changeID.Append(c);
                    }
                }
            }

            _ID = changeID.ToString();

            float idX = GetResolution<float>(0.13f, 0.17f, 0.08f);
            float idY = GetResolution<float>(0.218f, 0.215f, 0.215f);

            _dialogFont.DrawLeftStringOnGUI(idX, idY, _ID);

            // press complete button
            if (_keyboard.done)
            {
                // An empty or unchanged ID is ignored. Otherwise the new ID is set on the client
                // user before the server replies, and the callback then updates the player's score
                // entry and saves the user to file. No error callback is given to this query.
                if (!_ID.Equals(string.Empty) && !_ID.Equals(PuzzleModel.Singleton.ClientUser.ID))
                {
                    PuzzleModel.Singleton.ClientUser.ID = _ID;

                    PuzzleObject.PostQueryProcess postQuery = delegate(PuzzleObject thisObj)
                    {
                        ClientUser clientUser = thisObj as ClientUser;

                        ClientTotalScore clientTotalScore = GetMyCTS();
                        if (clientTotalScore != null)
                        {
                            clientTotalScore.ID = clientUser.ID;
                        }

                        PuzzleModel.Singleton.SaveToFileForClientUser();
                        
                        Debug.Log("NEW USER ID = " + PuzzleModel.Singleton.ClientUser.ID);
                    };

                    StartCoroutine(PuzzleModel.Singleton.ClientUser.QueryToServer("SaveClientUser", "SAVE NEW CLIENT USER.", postQuery));
                }
                // The board closes on done whether or not a save was started.
                _isIDBoard = false;
            }
        }
        else
        {
            // The reference is dropped only once the board is closed, so the same keyboard stays
            // in use through the whole edit.
            _keyboard = null;
        }
        
        DrawBottomIcon(true);

        GUILayout.EndArea();

        base.OnGUI();
    }
    
    
    /// <summary>
    /// This searches the current skin's custom styles for one named "TextField" followed by w, and
    /// returns null if none has that name.
    /// </summary>
    private GUIStyle FindCustomStyle(int w)
    {
        string sName = "TextField" + w;
        foreach (GUIStyle s in GUI.skin.customStyles)
        {
            if (s.name.Equals(sName))
                return s;
        }
        return null;
    }
}
