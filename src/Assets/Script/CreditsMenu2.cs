/*
 * Credits screen: the localized "CREDIT" text is split into pages that scroll upward beneath fixed
 * top decorations, followed by a logo image, above the bottom icon bar. Start splits the text and
 * substitutes the version. OnGUI lays pages 0.55 apart and moves them up until the last page has
 * passed. If AutoReturnToMainMenu is set, it clears the history and loads the main menu 3 seconds
 * after scrolling stops.
 */
using System.Collections;
using UnityEngine;

public class CreditsMenu2 : BaseMenu
{
    public GUISkin SkinCustom;

    private Texture _texBottomBackground;
    private Rect _rectBottomBackground;
    private Texture _texCreditTitle;
    private Rect _rectCreditTitle;
    private Texture _texTopDeco;
    private Rect _rectTopDeco;
    private Texture _texCredit8thFloor;
    private Rect _rectCredit8thFloor;

    private string SentenceNo = "CREDIT";
    private Conversation _conversation;
    private float _playTime;
    /// <summary>
    /// Starts negative so the text begins 0.1 lower than its resting layout and scrolls up into
    /// place.
    /// </summary>
    private float _offset = -0.1f;
    private float _lastOffset;
    public static bool AutoReturnToMainMenu = false;

    protected override void Start()
    {
        base.Start();

        // Changes the shared static font, so later menus keep Leading 0 unless they set it again.
        _dialogFont.Leading = 0;

        InitBottomIcon();
        {
            Background.guiTexture.texture = LoadTexture("CreditMenu_BackGroundPlate");
            _texBottomBackground = LoadTexture("Common_BottomGears");
            _rectBottomBackground = StratchRect.BottomByFixedScale(0.5f, 1f, _texBottomBackground);
            _texTopDeco = LoadTexture("CreditMenu_UpperGears");
            _rectTopDeco = StratchRect.TopByFixedScale(0.5f, 0f, _texTopDeco);
            _texCreditTitle = LoadTexture("CreditMenu_MenuTitle");
            _rectCreditTitle = StratchRect.Top(0.5f, 0f, _texCreditTitle);
            _texCredit8thFloor = LoadTexture("CreditMenu_MainTitle");

            Conversation conversation = DialogManager.GetConversation(SentenceNo);
            _conversation = _dialogFont.SplitSentence(0.075f, 0.32f, 0.85f, 0.55f, conversation);
            foreach (Dialog dialog in _conversation)
            {
                dialog.Text = dialog.Text.Replace("$VERSION", "v" + OS.GetVersionOfElvitecType());
            }
        }
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void OnGUI()
    {
        _playTime += Time.deltaTime;
        GUI.skin = SkinCustom;
        GUILayout.BeginArea(new Rect(0.0f, 0.0f, Screen.width, Screen.height));
        {
            GUI.DrawTexture(_rectBottomBackground, _texBottomBackground);
            for (int i = 0; i < _conversation.Count; i++)
            {
                // Page i is drawn at 0.32 + 0.55 × i − offset. For example, an offset of 0.55
                // brings page 1 to 0.32.
                _dialogFont.DrawStringOnGUIAtRatioPosition(0.075f, 0.32f + 0.55f * i - _offset, 0.85f, 0.55f, _conversation[i].Text);
            }
            if (Event.current.type == EventType.Repaint)
            {
                // Advanced only on Repaint, so scrolling runs at 0.02 per second. The clamp at
                // 0.55 × page count leaves the logo at 0.54.
                _offset += Time.deltaTime * 0.02f;
                _offset = Mathf.Min(_offset, 0.55f * _conversation.Count);
            }

            _rectCredit8thFloor = StratchRect.Center(0.5f, 0.32f + 0.55f * _conversation.Count - _offset + 0.22f, _texCredit8thFloor);
            // An offset unchanged since the last repaint means the scroll has hit its clamp.
            // Clearing the flag makes the return start only once.
            if (AutoReturnToMainMenu && _offset == _lastOffset && Event.current.type == EventType.Repaint)
            {
                AutoReturnToMainMenu = false;
                StartCoroutine(ExitToMainMenu(3f));
            }
            _lastOffset = _offset;
            GUI.DrawTexture(_rectCredit8thFloor, _texCredit8thFloor);

            GUI.DrawTexture(_rectTopDeco, _texTopDeco);
            GUI.DrawTexture(_rectCreditTitle, _texCreditTitle);

            DrawBottomIcon();
        }
        GUILayout.EndArea();
        base.OnGUI();
    }

    private IEnumerator ExitToMainMenu(float delaySecond)
    {
        yield return new WaitForSeconds(delaySecond);
        ClearSceneHistory();
        LoadScene("MainMenu");
    }
}
