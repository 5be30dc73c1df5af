/*
 * Shows a conversation page by page with a typing effect inside a full-screen frame. Tapping the
 * frame first completes the current page's typing, and the next tap advances to the following
 * page. Once past the last page it loads NextSceneName, and an optional skip button loads it at
 * once.
 */
using UnityEngine;

public class LongSentence : BaseMenu
{
    public GUISkin SkinCustom;
    public string SentenceNo;
    public string NextSceneName;

    private int _dialogIndex;
    private Texture _dialogFrame;
    private Rect _dialogFrameRect;
    private Texture _dialogNextIcon;
    private Rect _dialogNextIconRect;
    private Conversation _conversation;
    private float _playTime;

    private Texture _skipButton;
    private Rect _skipButtonRect;

    public bool SkipButton = true;

    private bool _isNexting;
    private int _typingOffset;

    protected override void Start()
    {
        base.Start();

        // Typing and leading are set on the shared static font, so they carry into later menus.
        _dialogFont.IsTyping = true;
        _dialogFont.Leading = 12;

        _dialogFrame = LoadTexture("TextboxFull");
        _dialogFrameRect = StratchRect.Center(0.5f, 0.5f, _dialogFrame);

        Conversation conversation = DialogManager.GetConversation(SentenceNo);
        _conversation = _dialogFont.SplitSentence(0.075f, 0.04f, 0.85f, 0.915f, conversation);

        // The continue icon is loaded only for multi-page text. It is drawn only while a later
        // page remains, which cannot happen with a single page.
        if (1 < _conversation.Count)
        {
            _dialogNextIcon = LoadTexture("Continue");
            _dialogNextIconRect = StratchRect.Center(0.5f, 0.95f, _dialogNextIcon);
        }

        if (SkipButton)
        {
            _skipButton = LoadTexture("ButtonSkip");
            _skipButtonRect = StratchRect.Center(0.85f, 0.08f, _skipButton);
        }
    }

    protected override void OnGUI()
    {
        // Counted only on Repaint, so the play time tracks real time.
        if (Event.current.type == EventType.Repaint) _playTime += Time.deltaTime;
        GUI.skin = SkinCustom;
        GUILayout.BeginArea(new Rect(0.0f, 0.0f, Screen.width, Screen.height));

        if (StratchGUI.Button(_dialogFrameRect, _dialogFrame))
        {
            // A tap during typing sets a large offset to reveal the rest of the page. A tap after
            // typing completes moves to the next page.
            if (_dialogFont.TypingIsCompleted())
            {
                if (_dialogIndex < _conversation.Count)
                {
                    ++_dialogIndex;
                    _dialogFont.ResetTypingCount();
                    if (_dialogIndex < _conversation.Count)
                    {
                        _typingOffset = 0;
                    }
                    else
                    {
                        // Past the last page the index equals Count. The last page stays displayed
                        // through Mathf.Min, fully revealed.
                        _typingOffset = 999999;
                    }
                }
            }
            else
            {
                _typingOffset = 999999;
            }
        }

        _dialogFont.DrawStringOnGUIAtRatioPosition(0.075f, 0.04f, 0.85f, 0.915f, _conversation[Mathf.Min(_dialogIndex, _conversation.Count - 1)].Text, _typingOffset, false);
        // The icon blinks: it shows during even whole seconds of play time.
        if (_dialogIndex < _conversation.Count - 1 && 0 == (int)_playTime % 2)
        {
            GUI.DrawTexture(_dialogNextIconRect, _dialogNextIcon);
        }

        // _isNexting ensures the automatic scene load starts only once.
        if (false == _isNexting && (_dialogIndex >= _conversation.Count) && null != NextSceneName)
        {
            LoadScene(NextSceneName, this.FadeDuration);
            _isNexting = true;
        }

        if (SkipButton)
        {
            if (StratchGUI.Button(_skipButtonRect, _skipButton))
            {
                LoadScene(NextSceneName, this.FadeDuration);
            }
        }

        GUILayout.EndArea();
        base.OnGUI();
    }
}
