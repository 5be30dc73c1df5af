// PuzzleMenu.cs
using UnityEngine;
using System.Collections;

/// <summary>부모의 객체 목록에서 삭제하고 싶은 객체 선택 메뉴입니다.</summary>
public class _Delete
{
    /// <summary>
    /// Nothing in this class sets IsShowL0 to true; it is public so it can be switched on from
    /// outside, and only Inactivate clears it. DrawL0 sets IsShowL1 when a group is picked, and
    /// DrawL1 sets IsShowL2 when a stage is picked.
    /// </summary>
    public bool IsShowL0 = false; // 두 번째 레벨의 메뉴를 보여줍니다.
    public bool IsShowL1 = false; // 세 번째 레벨의 메뉴를 보여줍니다.
    public bool IsShowL2 = false; // 네 번째 레벨의 메뉴를 보여줍니다.
    GUIStyle _style = new GUIStyle(); // GUI 스타일.
    /// <summary>
    /// Each sub-list anchor is the previous list's right edge minus 13 px and the top of the
    /// clicked row, so the next column opens beside the chosen item and overlaps it slightly.
    /// </summary>
    Vector2 _L1Left = Vector2.zero; // L1='Level 1' 포지션.
    Vector2 _L2Left = Vector2.zero; // L2='Level 2' 포지션.
    Vector2 _positionL0 = Vector2.zero; // L0='Level 0' 스크롤의 현재 값.
    Vector2 _positionL1 = Vector2.zero; // L1='Level 1' 스크롤의 현재 값.
    // Menu: DELETE
    //   GROUP1 | STAGE1 | ?Delete?
    //   GROUP2 | STAGE2 |  OK | Cancel
    public int SelectedL0 = -1; // L0='Level 0' 현재 선택된 인덱스.
    public int SelectedL1 = -1; // L1='Level 1' 현재 선택된 인덱스.
    public float Top = 132; // 메뉴를 보여줄 최상단 위치.
    public PuzzleGroupList Groups; // 퍼즐 그룹의 목록.
    /// <summary>
    /// These three values are copied from the stage picked in DrawL1 and kept until OK is pressed,
    /// because DrawL2 builds a new PuzzleStage from them instead of using the list entry.
    /// </summary>
    uint _puzzleGroupNo = 0; // 삭제할 퍼즐 그룹의 일련번호.
    uint _puzzleStageNo = 0; // 삭제할 퍼즐 스테이지의 일련번호.
    string _puzzleTitle = string.Empty; // 삭제할 퍼즐 타이틀.

    public _Delete()
    {
        // Groups starts empty, and DrawL0 draws nothing until the list is filled.
        this.Groups = new PuzzleGroupList();
        // The style has white text and a 2x2 texture filled with one grey (78/255, about 0.306 per
        // channel). That texture is the background for the selected, hovered and selected-hovered
        // states, with 4 px padding on every side. The normal state has no background, so
        // unselected rows show only the box drawn behind the list.
        _style.normal.textColor = Color.white;
        Texture2D tex = new Texture2D(2, 2);
        Color[] pixels = new Color[4];
        for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color(78f / 255f, 78f / 255f, 78f / 255f);
        tex.SetPixels(pixels); tex.Apply();
        _style.onNormal.background = tex;
        _style.hover.background = tex;
        _style.onHover.background = tex;
        _style.padding.bottom = _style.padding.top = _style.padding.right = _style.padding.left = 4;
    }

    /// <summary>메뉴가 실행중에 있는여부를 반환합니다.</summary>
    public bool IsActivated()
    {
        // Only the top-level flag counts; the deeper flags matter only while this one is set.
        return this.IsShowL0;
    }
    /// <summary>메뉴를 비활성화합니다.</summary>
    public void Inactivate()
    {
        // Every level is reset and the group list is emptied, so the groups must be loaded again
        // the next time the menu opens. Zeroing _puzzleStageNo is enough to stop DrawL2 from
        // drawing, since DrawL2 checks only that value.
        this.IsShowL0 = this.IsShowL1 = this.IsShowL2 = false;
        this.SelectedL0 = this.SelectedL1 = -1;
        this.Groups.Clear();
        _puzzleStageNo = 0;
        _puzzleTitle = string.Empty;
    }

    /// <summary>'레벨 0'의 메뉴를 그립니다.</summary>
    public void DrawL0()
    {
        // This runs on every GUI pass: it rebuilds the labels, lays them out and reacts to clicks
        // within one call. With no groups it returns before drawing anything, so the outside-click
        // close is not checked either.
        if (this.Groups.Count() == 0) return;
        GUIContent[] content = new GUIContent[this.Groups.Count()];
        for (int i = 0; i < this.Groups.Count(); i++) content[i] = new GUIContent(this.Groups[i].Title);
        float maxWidth = 0f;
        // The width of the widest title is measured with the "Box" skin style, plus 6 px. For
        // example, titles measuring 80 and 120 give maxWidth 126, and the list rect is 142 wide,
        // leaving 16 px for the vertical scrollbar.
        foreach (GUIContent gc in content) maxWidth = Mathf.Max(maxWidth, GUI.skin.GetStyle("Box").CalcSize(gc).x);
        maxWidth += 6f;
        // The list starts at x 112 and at Top, and reaches down to 10 px above the screen bottom.
        // The scrolled content is 24 px per row, so 5 groups give a 120 px tall view.
        Rect listRect = new Rect(112, Top, maxWidth + 16, Screen.height - Top - 10);
        Rect viewRect = new Rect(0, 0, maxWidth, 24 * content.Length);
        // The background box takes the shorter of the content height and the visible height, plus
        // 1 px. With Top 132 on a 600 px screen the visible height is 458: 5 rows give a 121 px
        // box, while 30 rows (720 px) are cut to 459 and scroll.
        Rect boxRect = new Rect(listRect.xMin, listRect.yMin, viewRect.width + 1.0f, Mathf.Min(viewRect.height, listRect.height) + 1.0f);
        GUI.Box(boxRect, string.Empty);
        _positionL0 = GUI.BeginScrollView(listRect, _positionL0, viewRect);
        // This is a one-column grid. It returns the index of a clicked row, or SelectedL0
        // unchanged when nothing was clicked, so a different value means a new click.
        int selected = GUI.SelectionGrid(viewRect, SelectedL0, content, 1, _style);
        if (selected != SelectedL0)
        {
            PuzzleGroup group = this.Groups[selected];
            if (group != null)
            {
                this.SelectedL0 = selected;
                // The group's stages are cleared before the server query, so DrawL1 returns early
                // and shows nothing until the stage list is filled again.
                group.Stages.Clear();
                // Example: a list at x 112 and 142 px wide has xMax 254, so the stage list starts
                // at x 241. Clicking row 2 places it at Top + 48.
                _L1Left = new Vector2(listRect.xMax - 13, listRect.yMin + 24 * selected);
                PuzzleModel.Singleton.Message = "[" + group.Title + "] 그룹의 스테이지 목록을 요청합니다.";
                // The query runs as a coroutine on the PuzzleBase singleton, because this plain
                // class is not a MonoBehaviour and cannot start coroutines itself.
                PuzzleBase.Singleton.StartCoroutine(group.Stages.QueryToServer("LoadPuzzleStageList", null, null, null));
                // Resetting the stage selection stops a row index from the previously chosen
                // group's stages from staying highlighted.
                this.SelectedL1 = -1;
                this.IsShowL1 = true;
            }
        }
        GUI.EndScrollView();
        if (IsShowL1) this.DrawL1();
        else
        {
            // While no stage list is open, a mouse-up or key-up, read as the event type seen by a
            // passive control, closes the whole menu. Once the stage list opens, this check moves
            // into DrawL1.
            int controlID = GUIUtility.GetControlID(FocusType.Passive);
            switch (Event.current.GetTypeForControl(controlID))
            {
                case EventType.MouseUp:
                case EventType.KeyUp:
                    this.Inactivate();
                    break;
            }
        }
    }
    /// <summary>'레벨 1'의 메뉴를 그립니다.</summary>
    void DrawL1()
    {
        // This depends on DrawL0 having stored a valid group index in SelectedL0 before setting
        // IsShowL1. It returns early while that group's stage list is still empty.
        PuzzleGroup group = this.Groups[SelectedL0];
        if (group != null && group.Stages.Count() == 0) return;
        GUIContent[] content = new GUIContent[group.Stages.Count()];
        for (int i = 0; i < group.Stages.Count(); i++) content[i] = new GUIContent(group.Stages[i].Title);
        float maxWidth = 0f;
        foreach (GUIContent gc in content) maxWidth = Mathf.Max(maxWidth, GUI.skin.GetStyle("Box").CalcSize(gc).x);
        maxWidth += 6f;
        // The layout matches DrawL0, but it is anchored at _L1Left and its height runs from that
        // anchor to 10 px above the screen bottom.
        Rect listRect = new Rect(_L1Left.x, _L1Left.y, maxWidth + 16, Screen.height - _L1Left.y - 10);
        Rect viewRect = new Rect(0, 0, maxWidth, 24 * content.Length);
        Rect boxRect = new Rect(listRect.xMin, listRect.yMin, viewRect.width + 1, Mathf.Min(viewRect.height, listRect.height) + 1);
        GUI.Box(boxRect, string.Empty);
        _positionL1 = GUI.BeginScrollView(listRect, _positionL1, viewRect);
        int selected = GUI.SelectionGrid(viewRect, SelectedL1, content, 1, _style);
        if (selected != SelectedL1)
        {
            // Picking a stage makes no server call. It only takes a snapshot of the identifiers
            // and title that the delete will use, then opens the confirmation.
            this.SelectedL1 = selected;
            _L2Left = new Vector2(listRect.xMax - 13, listRect.yMin + 24 * selected);
            _puzzleGroupNo = group.Stages[selected].PuzzleGroupNo;
            _puzzleStageNo = group.Stages[selected].PuzzleStageNo;
            _puzzleTitle = group.Stages[selected].Title;
            this.IsShowL2 = true;
        }
        GUI.EndScrollView();
        // After a stage is picked, clicks outside no longer close the menu. The confirmation goes
        // away only through its OK or Cancel button.
        if (IsShowL2) this.DrawL2();
        else
        {
            int controlID = GUIUtility.GetControlID(FocusType.Passive);
            switch (Event.current.GetTypeForControl(controlID))
            {
                case EventType.MouseUp:
                case EventType.KeyUp:
                    this.Inactivate();
                    break;
            }
        }
    }
    /// <summary>'레벨 2'의 메뉴를 그립니다.</summary>
    void DrawL2()
    {
        // A stage number of 0 counts as nothing to confirm. Inactivate sets it to 0, so nothing is
        // drawn after OK or Cancel.
        if (_puzzleStageNo == 0) return;
        // The prompt sits 20 px above the anchor row, and both buttons sit 2 px below the prompt.
        // For example, an anchor y of 180 puts the label at 160 to 178 and the buttons at 180. OK
        // is 50 px wide, and Cancel starts 2 px past OK's right edge.
        Rect labelRect = new Rect(_L2Left.x, _L2Left.y - 20, 300, 18);
        Rect okRect = new Rect(_L2Left.x, labelRect.yMax + 2f, 50, 25);
        Rect cancelRect = new Rect(okRect.xMax + 2, labelRect.yMax + 2f, 50, 25);
        GUI.Label(labelRect, "Delete this stage title?");
        if (GUI.Button(okRect, "OK"))
        {
            // The delete request is a new stage object holding only the group number, stage number
            // and title. A text naming the deleted stage goes as the second argument to
            // QueryToServer.
            PuzzleStage stage = new PuzzleStage();
            stage.PuzzleGroupNo = _puzzleGroupNo;
            stage.PuzzleStageNo = _puzzleStageNo;
            stage.Title = _puzzleTitle;
            PuzzleBase.Singleton.StartCoroutine(stage.QueryToServer("DeletePuzzleStage", "[" + stage.Title + "] 스테이지를 서버에 삭제하였습니다.", null, null));
            // The menu closes and its groups are cleared as soon as the coroutine starts, without
            // waiting for the server's reply.
            this.Inactivate();
        }
        if (GUI.Button(cancelRect, "Cancel")) this.Inactivate();
    }
}
/// <summary>퍼즐을 실행할 때 사용할 화면해상도 선택 메뉴입니다.</summary>
public class _Play
{
    /// <summary>
    /// DrawL0 returns at once while this flag is false, and choosing a resolution clears it.
    /// </summary>
    public bool IsShowL0 = false; // 두 번째 레벨의 메뉴를 보여줍니다.
    GUIStyle _style = new GUIStyle(); // GUI 스타일.
    Vector2 _positionL0 = Vector2.zero; // L0='Level 0' 스크롤의 현재 값.
    public int SelectedL0 = -1; // L0='Level 0' 현재 선택된 인덱스.
    public float Top = 157; // 메뉴를 보여줄 최상단 위치.
    // Menu: PLAY
    //   Resolution 1
    //   Resolution 2
    //   Resolution 3

    // 해상도 목록을 만듭니다.
    readonly string[] _resolutions = new string[]{
        "Full Screen","Full Screen (with EASY card)","Full Screen (with VERY EASY card)","Full Screen (with QUICK card)",
        "480x320 (iPhone)","800x480","854x480 (Sony Ericsson Xperia Ray & Arc)","960x540","960x640 (iPhone-Retina)",
        "1024x600 (Samsung Galaxy Tab 7in)","1024x768 (iPad)","1280x720","1280x768 (LG Optimus Pad)","1280x800"
    };

    /// <summary>메뉴의 생성자입니다.</summary>
    public _Play()
    {
        _style.normal.textColor = Color.white;
        Texture2D tex = new Texture2D(2, 2);
        Color[] pixels = new Color[4];
        for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color(78f / 255f, 78f / 255f, 78f / 255f);
        tex.SetPixels(pixels); tex.Apply();
        _style.onNormal.background = tex;
        _style.hover.background = tex;
        _style.onHover.background = tex;
        _style.padding.bottom = _style.padding.top = _style.padding.right = _style.padding.left = 4;
    }
    /// <summary>
    /// Maps a list index to a size whose smaller side comes first. For example, index 4, labelled
    /// "480x320", gives (320, 480). Entries 0 to 3 are (0,0), which DrawL0 treats as full screen.
    /// Indices outside 0 to 13 throw IndexOutOfRangeException, and the array is rebuilt on each
    /// call.
    /// </summary>
    Vector2 Resolution(int index)
    {
        Vector2[] resolutions = new Vector2[]{
            new Vector2(0f,0f),new Vector2(0f,0f),new Vector2(0f,0f),new Vector2(0f,0f), // replaced to Full Screen
            new Vector2(320f,480f),new Vector2(480f,800f),new Vector2(480f,854f),new Vector2(540f,960f),new Vector2(640f,960f),
            new Vector2(600f,1024f),new Vector2(768f,1024f),new Vector2(720f,1280f),new Vector2(768f,1280f),new Vector2(800f,1280f)
        };
        return resolutions[index];
    }

    /// <summary>메뉴가 실행중에 있는여부를 반환합니다.</summary>
    public bool IsActivated()
    {
        return this.IsShowL0;
    }
    /// <summary>메뉴를 비활성화합니다.</summary>
    public void Inactivate()
    {
        // Only the flag and the selection are reset; the scroll position is kept for the next
        // opening.
        this.IsShowL0 = false;
        this.SelectedL0 = -1;
    }
    /// <summary>'레벨 0'의 메뉴를 그립니다.</summary>
    public void DrawL0()
    {
        // Unlike _Delete, this method checks IsShowL0 itself. It has no outside-click close, so
        // the list stays until a row is chosen.
        if (!this.IsShowL0) return;
        GUIContent[] content = new GUIContent[_resolutions.Length];
        for (int i = 0; i < _resolutions.Length; i++) content[i] = new GUIContent(_resolutions[i]);
        float maxWidth = 0f;
        foreach (GUIContent gc in content) maxWidth = Mathf.Max(maxWidth, GUI.skin.GetStyle("Box").CalcSize(gc).x);
        maxWidth += 6f;
        Rect listRect = new Rect(112, Top, maxWidth + 16, Screen.height - Top - 10);
        Rect viewRect = new Rect(0, 0, maxWidth, 24 * content.Length);
        Rect boxRect = new Rect(listRect.xMin, listRect.yMin, viewRect.width + 1.0f, Mathf.Min(viewRect.height, listRect.height) + 1.0f);
        GUI.Box(boxRect, string.Empty);
        _positionL0 = GUI.BeginScrollView(listRect, _positionL0, viewRect);
        int selected = GUI.SelectionGrid(viewRect, SelectedL0, content, 1, _style);
        if (selected != SelectedL0)
        {
            PuzzleModel model = PuzzleModel.Singleton;
            this.SelectedL0 = selected;
            Vector2 resolution = this.Resolution(this.SelectedL0);
            // A (0,0) size reports the current Screen.width and Screen.height in the message
            // instead of a fixed size.
            if (resolution.x == 0 || resolution.y == 0)
                model.Message = "가로" + Screen.width + " x 세로" + Screen.height + " 해상도로 실행합니다.";
            else
                model.Message = "가로" + resolution.x + " x 세로" + resolution.y + " 해상도로 실행합니다.";
            this.Inactivate();
            // The order matters. The current objects are saved as JSON into the stage's Contents
            // before RemoveAllObjects empties the model, and PushUndo runs before either step.
            Debug.Log("SCREEN RATIO = " + ((float)Screen.height / Screen.width));
            model.PlayResolutionFromManager = resolution;
            model.PushUndo();
            model.CurrentStage.Contents = model.GetJsonOfObjects();
            model.RemoveAllObjects();
            PuzzleBase.Singleton.SetRefereesFromModelObjects();
            // Example mapping: index 0 gives card level 0, 1 gives 1, 2 gives 2, and 3 or higher
            // gives 0. QuickCard is true only for index 3. This follows the first four labels:
            // plain, EASY, VERY EASY, QUICK.
            PuzzlePlayer.EasyCardLevel = (uint)((3 > selected) ? selected : 0);
            PuzzlePlayer.QuickCard = 3 == selected;
            // Here Stage is null, the scroll JSON is empty and debug records are sent. A replay
            // from _Result instead sets Stage and the scrolls and turns debug records off.
            PuzzlePlayer.Stage = null;
            PuzzlePlayer.JsonOfScrolls = string.Empty;
            PuzzlePlayer.DoSendDebugRecord = true;
            PuzzlePlayer.ReturnLevel = "PuzzleManager";
            // 자기 자신이 실행하므로 ID를 'TestManagerUser'로 하고, 로그인할 때는 입력하지 않은 상황이므로 'ClientUserNo'는 2로 합니다.
            PuzzleModel.Singleton.ClientUser.ID = "TestManagerUser";
            PuzzleModel.Singleton.ClientUser.ClientUserNo = 2;
            // The scene change happens last. The static PuzzlePlayer fields set above are how
            // these settings reach the loaded scene.
            Application.LoadLevel("PuzzlePlayer");
        }
        GUI.EndScrollView();
    }
}
/// <summary>서버에서 퍼즐을 플레이한 객체를 읽어들일 때 보여줄 결과 메뉴입니다.</summary>
public class _Result
{
    public bool IsShowL0 = false; // 두 번째 레벨의 메뉴를 보여줍니다.
    /// <summary>
    /// Set once a result load has started. While it stays true, every DrawL0 call starts another
    /// SetContentsToPlayer coroutine, until one finds the objects filled and Inactivate clears it.
    /// </summary>
    public bool IsQueryContents = false; // 객체 목록을 서버에 요청합니다.
    public PuzzleResultList Results; // 퍼즐 플레이 결과의 목록.
    /// <summary>
    /// Holds the row last clicked. It stays set after Inactivate clears Results, because
    /// SetContentsToPlayer still reads it.
    /// </summary>
    PuzzleResult _result; // 플레이했던 내용의 결과.
    GUIStyle _style = new GUIStyle(); // GUI 스타일.
    Vector2 _positionL0 = Vector2.zero; // L0='Level 0' 스크롤의 현재 값.
    public int SelectedL0 = -1; // L0='Level 0' 현재 선택된 인덱스.
    public float Top = 182; // 메뉴를 보여줄 최상단 위치.
    /// <summary>메뉴의 생성자입니다.</summary>
    public _Result()
    {
        this.Results = new PuzzleResultList();
        _style.normal.textColor = Color.white;
        Texture2D tex = new Texture2D(2, 2);
        Color[] pixels = new Color[4];
        for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color(78f / 255f, 78f / 255f, 78f / 255f);
        tex.SetPixels(pixels); tex.Apply();
        _style.onNormal.background = tex;
        _style.hover.background = tex;
        _style.onHover.background = tex;
        _style.padding.bottom = _style.padding.top = _style.padding.right = _style.padding.left = 4;
    }

    /// <summary>메뉴가 실행중에 있는여부를 반환합니다.</summary>
    public bool IsActivated()
    {
        return this.IsShowL0;
    }
    /// <summary>메뉴를 비활성화합니다.</summary>
    public void Inactivate()
    {
        this.IsShowL0 = false;
        this.SelectedL0 = -1;
        this.Results.Clear();
        this.IsQueryContents = false;
    }
    /// <summary>'레벨 0'의 메뉴를 그립니다.</summary>
    public void DrawL0()
    {
        // With no results it returns before the IsQueryContents check. This is consistent because
        // Inactivate clears both together.
        if (this.Results.Count() == 0) return;
        GUIContent[] content = new GUIContent[this.Results.Count()];
        for (int i = 0; i < this.Results.Count(); i++)
        {
            // Example: PlayTime 135.5 gives min 2 and sec 15.5, shown as "..., 2m 15.50s".
            // PlayTime 42.25 gives min 0, so the minutes part is left out and it shows "42.25s".
            int min = Mathf.FloorToInt(this.Results[i].PlayTime / 60f);
            float sec = this.Results[i].PlayTime % 60f;
            string msg = 0 == min ? this.Results[i].CreatedTime.ToString() + " - " + this.Results[i].UserID + ", " + string.Format("{0:F2}", sec) + "s"
                : this.Results[i].CreatedTime.ToString() + " - " + this.Results[i].UserID + ", " + min + "m " + string.Format("{0:F2}", sec) + "s";
            content[i] = new GUIContent(msg);
        }
        float maxWidth = 0f;
        foreach (GUIContent gc in content) maxWidth = Mathf.Max(maxWidth, GUI.skin.GetStyle("Box").CalcSize(gc).x);
        maxWidth += 6f;
        Rect listRect = new Rect(112, Top, maxWidth + 16, Screen.height - Top - 10);
        Rect viewRect = new Rect(0, 0, maxWidth, 24 * content.Length);
        Rect boxRect = new Rect(listRect.xMin, listRect.yMin, viewRect.width + 1.0f, Mathf.Min(viewRect.height, listRect.height) + 1.0f);
        GUI.Box(boxRect, string.Empty);
        _positionL0 = GUI.BeginScrollView(listRect, _positionL0, viewRect);
        int selected = GUI.SelectionGrid(viewRect, SelectedL0, content, 1, _style);
        if (selected != SelectedL0)
        {
            this._result = this.Results[selected];
            if (this._result != null)
            {
                PuzzleModel.Singleton.Message = "스테이지의 결과를 요청합니다.";
                // The query fills this result entry from the server. The scene switch waits until
                // its Objects text is no longer empty.
                PuzzleBase.Singleton.StartCoroutine(_result.QueryToServer("LoadPuzzleResult", null, null, null));
                this.IsQueryContents = true;
            }
        }
        GUI.EndScrollView();
        if (this.IsQueryContents) PuzzleBase.Singleton.StartCoroutine(this.SetContentsToPlayer());
    }
    /// <summary>
    /// This coroutine yields only through yield break, so each run either ends at once or finishes
    /// in one step. While the reply is missing it stops and is started again by the next DrawL0
    /// pass.
    /// </summary>
    IEnumerator SetContentsToPlayer()
    {
        // Objects equal to string.Empty means the loaded objects have not arrived yet.
        if (_result != null && _result.Objects == string.Empty) yield break;
        PuzzleModel model = PuzzleModel.Singleton;
        // Inactivate runs first, so IsQueryContents becomes false and no more coroutines are
        // started. _result itself is not cleared and is used below.
        this.Inactivate();
        // The resolution is set to the zero vector, the same value _Play uses for its full-screen
        // entries.
        model.PlayResolutionFromManager = Vector2.zero;
        model.PushUndo();
        model.RemoveAllObjects();
        PuzzlePlayer.Stage = new PuzzleStage();
        // The played stage copies the current stage's settings, but its Contents are replaced by
        // the recorded objects and its scrolls come from the result.
        PuzzlePlayer.Stage.AssignFrom(model.CurrentStage);
        PuzzlePlayer.Stage.Contents = _result.Objects;
        PuzzlePlayer.JsonOfScrolls = _result.Scrolls;
        PuzzlePlayer.DoSendDebugRecord = false;
        Application.LoadLevel("PuzzlePlayer");
    }
}
/// <summary>다른이름으로 저장할 때 사용할 입력 메뉴입니다.</summary>
public class _Rename
{
    public bool IsShowL0 = false; // 두 번째 레벨의 메뉴를 보여줍니다.
    GUIStyle _style = new GUIStyle(); // GUI 스타일.
    public string Title = string.Empty; // 퍼즐 타이틀.
    public int Top = 207; // 메뉴를 보여줄 최상단 위치.

    /// <summary>메뉴의 생성자입니다.</summary>
    public _Rename()
    {
        _style.normal.textColor = Color.white;
        Texture2D tex = new Texture2D(2, 2);
        Color[] pixels = new Color[4];
        for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color(78f / 255f, 78f / 255f, 78f / 255f);
        tex.SetPixels(pixels); tex.Apply();
        _style.onNormal.background = tex;
        _style.hover.background = tex;
        _style.onHover.background = tex;
        _style.padding.bottom = _style.padding.top = _style.padding.right = _style.padding.left = 4;
    }

    /// <summary>메뉴가 실행중에 있는여부를 반환합니다.</summary>
    public bool IsActivated()
    {
        return this.IsShowL0;
    }
    /// <summary>메뉴를 비활성화합니다.</summary>
    public void Inactivate()
    {
        this.IsShowL0 = false;
        // Title is cleared so the text field starts blank the next time the menu opens.
        this.Title = string.Empty;
    }

    /// <summary>'레벨 0'의 메뉴를 그립니다.</summary>
    public void DrawL0()
    {
        // This method does not check IsShowL0. It draws nothing when the current stage number is
        // 0.
        if (PuzzleModel.Singleton.CurrentStage.PuzzleStageNo == 0) return;
        // With Top 207 the label sits at y 187 to 205. The 200 px field at x 112 and the buttons
        // at x 314 (OK) and 366 (Cancel) all start at y 207.
        Rect labelRect = new Rect(112, Top - 20, 300, 18);
        Rect textRect = new Rect(112, labelRect.yMax + 2f, 200, 25);
        Rect okRect = new Rect(textRect.xMax + 2, labelRect.yMax + 2f, 50, 25);
        Rect cancelRect = new Rect(okRect.xMax + 2, labelRect.yMax + 2f, 50, 25);
        GUI.Label(labelRect, "Input this stage title for rename.");
        // The field accepts at most 100 characters.
        this.Title = GUI.TextField(textRect, this.Title, 100);
        if (GUI.Button(okRect, "OK"))
        {
            PuzzleModel model = PuzzleModel.Singleton;
            // The current objects and modified time are refreshed before the title changes. The
            // same CurrentStage object, with its stage number unchanged, is then sent as
            // "SavePuzzleStage".
            model.CurrentStage.Contents = model.GetJsonOfObjects();
            model.CurrentStage.ModifiedTime = System.DateTime.Now;
            model.CurrentStage.Title = this.Title;
            PuzzleBase.Singleton.StartCoroutine(model.CurrentStage.QueryToServer("SavePuzzleStage",
                "[" + model.CurrentStage.Title + "] 스테이지를 서버에 새 이름으로 저장하였습니다.", null, null));
            this.Inactivate();
        }
        if (GUI.Button(cancelRect, "Cancel")) this.Inactivate();
    }
}
/// <summary>
/// An editor panel of six text fields for the current stage's lighting and background colour. Each
/// field's text lives in its own string, so partial input survives between frames. The stage and
/// the scene are updated from that text only while the field holds keyboard focus.
/// </summary>
public class _Lighting
{
    public bool IsShowL0 = false; // 두 번째 레벨의 메뉴를 보여줍니다.
    public float Top = 281; // 메뉴를 보여줄 최상단 위치.
    // Menu: LIGHTING
    string _strAmbLight = string.Empty;
    string _strMainLightColor = string.Empty;
    string _strMainLightIntensity = string.Empty;
    string _strReflectedLightColor = string.Empty;
    string _strReflectedLightIntensity = string.Empty;
    string _strBkColor = string.Empty;

    /// <summary>메뉴의 생성자입니다.</summary>
    public _Lighting()
    {
    }

    /// <summary>메뉴가 실행중에 있는여부를 반환합니다.</summary>
    public bool IsActivated()
    {
        return this.IsShowL0;
    }
    /// <summary>메뉴를 비활성화합니다.</summary>
    public void Inactivate()
    {
        this.IsShowL0 = false;
    }

    /// <summary>'레벨 0'의 메뉴를 그립니다.</summary>
    public void DrawL0()
    {
        if (!this.IsShowL0) return;
        PuzzleModel model = PuzzleModel.Singleton;
        // 뒷 배경.
        Rect blank = new Rect(112, Top, 210, 294);
        GUI.Box(blank, string.Empty);
        float LEFT = 122;
        // y moves down 19 px after a label and 22 px after a field. With Top 281, the first label
        // is at 291, its field at 310 and the next label at 332.
        float y = Top + 10;
        GUI.Label(new Rect(LEFT, y, 190, 20), "Ambient Light");
        y += 19;
        // 입력 중이었으면 관련 값을 설정.
        if (GUI.GetNameOfFocusedControl() == "AmbLight" && !model.CurrentStage.StringOfAmbientLight.Equals(_strAmbLight))
        {
            try
            {
                model.PushUndo();
                model.CurrentStage.StringOfAmbientLight = _strAmbLight;
                PuzzleBase.Singleton.SetAmbientLightOfScene(model.CurrentStage.AmbientLight);
            }
            catch (System.Exception ex)
            {
                model.CancelPushUndo();
                Debug.Log(ex.Message);
            }
        }
        // 입력 중이 아니면 텍스트 갱신.
        else _strAmbLight = model.CurrentStage.StringOfAmbientLight;
        // 입력 받음.
        GUI.SetNextControlName("AmbLight");
        _strAmbLight = GUI.TextField(new Rect(LEFT, y, 190, 20), _strAmbLight, 50);
        y += 22;
        GUI.Label(new Rect(LEFT, y, 190, 20), "Color of Main Light");
        y += 19;
        // 입력 중이었으면 관련 값을 설정.
        if (GUI.GetNameOfFocusedControl() == "MainLightColor" && !model.CurrentStage.StringOfMainLightColor.Equals(_strMainLightColor))
        {
            try
            {
                model.PushUndo();
                model.CurrentStage.StringOfMainLightColor = _strMainLightColor;
                PuzzleBase.Singleton.SetMainLightOfScene(model.CurrentStage.MainLightColor, model.CurrentStage.MainLightIntensity);
            }
            catch (System.Exception ex)
            {
                model.CancelPushUndo();
                Debug.Log(ex.Message);
            }
        }
        // 입력 중이 아니면 텍스트 갱신.
        else _strMainLightColor = model.CurrentStage.StringOfMainLightColor;
        // 입력 받음.
        GUI.SetNextControlName("MainLightColor");
        _strMainLightColor = GUI.TextField(new Rect(LEFT, y, 190, 20), _strMainLightColor, 50);
        y += 22;
        GUI.Label(new Rect(LEFT, y, 190, 20), "Intensity of Main Light");
        y += 19;
        // 입력 중이었으면 관련 값을 설정.
        if (GUI.GetNameOfFocusedControl() == "MainLightIntensity")
        {
            try
            {
                float intensity = System.Convert.ToSingle(_strMainLightIntensity);
                if (model.CurrentStage.MainLightIntensity != intensity)
                {
                    model.PushUndo();
                    model.CurrentStage.MainLightIntensity = intensity;
                    PuzzleBase.Singleton.SetMainLightOfScene(model.CurrentStage.MainLightColor, model.CurrentStage.MainLightIntensity);
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }
        // 입력 중이 아니면 텍스트 갱신.
        else _strMainLightIntensity = System.Convert.ToString(model.CurrentStage.MainLightIntensity);
        // 입력 받음.
        GUI.SetNextControlName("MainLightIntensity");
        _strMainLightIntensity = GUI.TextField(new Rect(LEFT, y, 190, 20), _strMainLightIntensity, 50);
        y += 22;
        GUI.Label(new Rect(LEFT, y, 190, 20), "Color of Reflected Light");
        y += 19;
        // 입력 중이었으면 관련 값을 설정.
        if (GUI.GetNameOfFocusedControl() == "ReflectedLightColor" && !model.CurrentStage.StringOfReflectedLightColor.Equals(_strReflectedLightColor))
        {
            try
            {
                model.PushUndo();
                model.CurrentStage.StringOfReflectedLightColor = _strReflectedLightColor;
                PuzzleBase.Singleton.SetReflectedLightOfScene(model.CurrentStage.ReflectedLightColor, model.CurrentStage.ReflectedLightIntensity);
            }
            catch (System.Exception ex)
            {
                model.CancelPushUndo();
                Debug.Log(ex.Message);
            }
        }
        // 입력 중이 아니면 텍스트 갱신.
        else _strReflectedLightColor = model.CurrentStage.StringOfReflectedLightColor;
        // 입력 받음.
        GUI.SetNextControlName("ReflectedLightColor");
        _strReflectedLightColor = GUI.TextField(new Rect(LEFT, y, 190, 20), _strReflectedLightColor, 50);
        y += 22;
        GUI.Label(new Rect(LEFT, y, 190, 20), "Intensity of Reflected Light");
        y += 19;
        // 입력 중이었으면 관련 값을 설정.
        if (GUI.GetNameOfFocusedControl() == "ReflectedLightIntensity")
        {
            try
            {
                // Same rule as the main intensity: parse, compare, then push undo and update the
                // scene only when the value differs.
                float intensity = System.Convert.ToSingle(_strReflectedLightIntensity);
                if (model.CurrentStage.ReflectedLightIntensity != intensity)
                {
                    model.PushUndo();
                    model.CurrentStage.ReflectedLightIntensity = intensity;
                    PuzzleBase.Singleton.SetReflectedLightOfScene(model.CurrentStage.ReflectedLightColor, model.CurrentStage.ReflectedLightIntensity);
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }
        // 입력 중이 아니면 텍스트 갱신.
        else _strReflectedLightIntensity = System.Convert.ToString(model.CurrentStage.ReflectedLightIntensity);
        // 입력 받음.
        GUI.SetNextControlName("ReflectedLightIntensity");
        _strReflectedLightIntensity = GUI.TextField(new Rect(LEFT, y, 190, 20), _strReflectedLightIntensity, 50);
        y += 22;
        GUI.Label(new Rect(LEFT, y, 190, 20), "Background Color");
        y += 19;
        // 입력 중이었으면 관련 값을 설정.
        if (GUI.GetNameOfFocusedControl() == "BackgroundColor" && !model.CurrentStage.StringOfBackgroundColor.Equals(_strBkColor))
        {
            try
            {
                model.PushUndo();
                model.CurrentStage.StringOfBackgroundColor = _strBkColor;
                PuzzleBase.Singleton.SetBackgroundColorOfScene(model.CurrentStage.BackgroundColor);
            }
            catch (System.Exception ex)
            {
                model.CancelPushUndo();
                Debug.Log(ex.Message);
            }
        }
        // 입력 중이 아니면 텍스트 갱신.
        else _strBkColor = model.CurrentStage.StringOfBackgroundColor;
        // 입력 받음.
        GUI.SetNextControlName("BackgroundColor");
        _strBkColor = GUI.TextField(new Rect(LEFT, y, 190, 20), _strBkColor, 50);
        y += 30;
        // Naming the button lets FocusControl move keyboard focus off the text fields. Otherwise a
        // field that still had focus would, on the next pass, find its old text differing from the
        // new defaults and write it back.
        GUI.SetNextControlName("Default");
        if (GUI.Button(new Rect(LEFT, y, 95, 20), "Default"))
        {
            GUI.FocusControl("Default");
            model.PushUndo();
            // A fresh PuzzleStage supplies the default values, and one undo entry covers all six
            // of them. The ambient light is copied through its string form and the others through
            // their typed properties, then all four scene setters run.
            PuzzleStage stage = new PuzzleStage();
            model.CurrentStage.StringOfAmbientLight = stage.StringOfAmbientLight;
            model.CurrentStage.MainLightColor = stage.MainLightColor;
            model.CurrentStage.MainLightIntensity = stage.MainLightIntensity;
            model.CurrentStage.ReflectedLightColor = stage.ReflectedLightColor;
            model.CurrentStage.ReflectedLightIntensity = stage.ReflectedLightIntensity;
            model.CurrentStage.BackgroundColor = stage.BackgroundColor;
            PuzzleBase.Singleton.SetAmbientLightOfScene(model.CurrentStage.AmbientLight);
            PuzzleBase.Singleton.SetMainLightOfScene(model.CurrentStage.MainLightColor, model.CurrentStage.MainLightIntensity);
            PuzzleBase.Singleton.SetReflectedLightOfScene(model.CurrentStage.ReflectedLightColor, model.CurrentStage.ReflectedLightIntensity);
            PuzzleBase.Singleton.SetBackgroundColorOfScene(model.CurrentStage.BackgroundColor);
        }
        y += 25;
    }
}
