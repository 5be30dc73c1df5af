/*
 * Runs a scripted scene on one GameObject. Its public methods take comma-separated strings that
 * name a child object, its animations, an optional cross-fade time and a sound, and play them.
 * PlayConversation cuts a numbered conversation into pages that fit the dialog box and resets
 * _dialogIndex. OnGUI then types out one page at a time, moves to the next page when the font
 * reports typing is done, and hides the box after the last page. The skip button or NextScene
 * loads NextSceneName with a fade of NextFadeDuration seconds.
 */
using UnityEngine;

public class AnimationEvent : BaseMenu {
    public GUISkin SkinCustom;
    public string NextSceneName;
    public float NextFadeDuration = 4f;
    
    /// <summary>
    /// Awake reads this to load the skip texture and OnGUI reads it to show the button, so it must
    /// be set before Awake runs.
    /// </summary>
    public bool SkipButton = true;
    
    /// <summary>
    /// Index of the page being typed; once it reaches the page count, OnGUI stops drawing the
    /// dialog box.
    /// </summary>
    private int _dialogIndex;
    private Texture _dialogFrame;
    private Rect _dialogFrameRect;
    private Conversation _conversation;
    private Texture _skipButton;
    private Rect _skipButtonRect;
    
    /// <summary>
    /// Set by the first skip click so later frames never call LoadScene again.
    /// </summary>
    private bool _isNexting;
    
    /// <summary>
    /// Finds a child of this transform by name and logs when none matches, returning null.
    /// </summary>
    private GameObject _GetChild(string childName) {
        GameObject child = null;
        Transform trans = transform.Find(childName);
        if (null != trans) {
            child = trans.gameObject;
        }
        if (null == child) {
            Debug.Log("자식 오브젝트를 얻을 수 없음 : " + childName);
        }
        return child;
    }
    
    private AnimationState _GetAnimationState(GameObject child, string aniName) {
        AnimationState state = child.animation[aniName];
        if (null == state) {
            Debug.Log("자식 오브젝트의 애니메이션에서 애니가 없습니다. " + aniName);
        }
        return state;
    }

    /// <summary>
    /// Stops the clip only when the child exists, has the clip, and the clip is playing; otherwise
    /// it does nothing.
    /// </summary>
    private void _StopAnimation(string childName, string aniName) {
        GameObject child = _GetChild(childName);
        if (child && _GetAnimationState(child, aniName) && child.animation.IsPlaying(aniName)) {
            child.animation.Stop(aniName);
        }
    }
       
   /**********
   * Start
   **********/
    protected override void Awake() {
        base.Awake();
        
        Application.targetFrameRate = 60;
        
        // The font is given this GameObject, so any typing click it plays goes through the same
        // AudioSource that PlayAudio uses.
        _dialogFont = new BMFont(gameObject, PuzzleModel.Language(), PuzzleModel.GUIResolutionString);
        _dialogFont.IsTyping = true;
        _dialogFont.Leading = 2;
        
        if (SkipButton) {
            string gui = PuzzleModel.GUIResolutionString;
            _skipButton = Resources.Load("GUI/" + gui + "/ButtonSkip", typeof(Texture)) as Texture;
            _skipButtonRect = StratchRect.Center(0.85f, 0.08f, _skipButton);
        }
    }
    
   /***********
   * Draw GUI
   ***********/
    protected override void OnGUI() {
        GUI.skin = SkinCustom;
        
        // Draws only while a conversation is loaded and pages remain; past the last page the box
        // disappears.
        if (null != _conversation && _dialogIndex < _conversation.Count) {
            GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));            
            GUI.DrawTexture(_dialogFrameRect, _dialogFrame);
            // These ratios match the ones PlayConversation passed to SplitSentence, so each page
            // was already cut to fit this area.
            _dialogFont.DrawStringOnGUIAtRatioPosition(0.065f, 0.82f, 0.87f, 0.123f, _conversation[_dialogIndex].Text, 0);
            // Typing advances one character per 0.1-second tick, and the extra 40 ticks keep a
            // finished page on screen about 4 seconds. Example: a 20-character page moves on after
            // about 6 seconds.
            if (_dialogFont.TypingIsCompleted(40)) {
                _dialogIndex++;
                _dialogFont.ResetTypingCount();
            }
            GUILayout.EndArea();
        }
        
        if (SkipButton && !_isNexting && StratchGUI.Button(_skipButtonRect, _skipButton)) {
            LoadScene(NextSceneName, NextFadeDuration);
            _isNexting = true;
        }
        
        base.OnGUI();
    }

   /************
   * Animation
   ************/
    protected override void Update() {
        base.Update();
    }
    
    /// <summary>
    /// Expects "child,anim1[,anim2...][,duration]". The first animation cross-fades in and each
    /// later one is queued. A trailing number counts as the fade time only when there are at least
    /// three parts; otherwise 0.3 s is used. Example: "Door,Open,Idle,0.5" fades to Open over 0.5
    /// s, then queues Idle.
    /// </summary>
    public void PlayAnimation(string aniParams) {
        string[] split = aniParams.Split(',');
        
        if (split.Length < 2) {
            Debug.Log("애니이벤트 형식 오류 : " + aniParams);
            return;
        }
        
        float duration = 0.3f;
        // TryParse sets duration to 0 on failure, so the next line restores the default.
        bool hasDuration = (2 < split.Length) && float.TryParse(split[split.Length - 1], out duration);
        duration = hasDuration ? duration : 0.3f;
        
        GameObject child = _GetChild(split[0]);
        if (child) {
            int length = hasDuration ? (split.Length - 1) : split.Length;
            for (int i = 1; i < length; i++) {
                if (_GetAnimationState(child, split[i])) {
                    // Only the first named clip starts at once; if that clip is missing, the next
                    // one is still queued rather than started.
                    if (i == 1) {
                        child.animation.CrossFade(split[i], duration);
                    } else {
                        child.animation.CrossFadeQueued(split[i], duration);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Works like PlayAnimation with a sound name as the last part:
    /// "child,anim...[,duration],sound". The duration is looked for second to last and needs at
    /// least four parts. Example: "Door,Open,0.5,Creak" fades to Open over 0.5 s and plays
    /// Sounds/Creak.
    /// </summary>
    public void PlayAnimationWithAudio(string aniParams) {
        string[] split = aniParams.Split(',');
        
        if (split.Length < 3) {
            Debug.Log("애니이벤트 형식 오류 : " + aniParams);
            return;
        }
        
        float duration = 0.3f;
        bool hasDuration = (3 < split.Length) && float.TryParse(split[split.Length - 2], out duration);
        duration = hasDuration ? duration : 0.3f;
        
        GameObject child = _GetChild(split[0]);
        if (child) {
            int length = hasDuration ? (split.Length - 2) : (split.Length - 1);
            for (int i = 1; i < length; i++) {
                if (_GetAnimationState(child, split[i])) {
                    if (i == 1) {
                        child.animation.CrossFade(split[i], duration);
                    } else {
                        child.animation.CrossFadeQueued(split[i], duration);
                    }
                }
            }
        }
        
        // The sound plays even when the child was not found.
        PlayAudio(split[split.Length - 1]);
    }
        
    public void StopAnimation(string aniParams) {
        string[] split = aniParams.Split(',');
        
        if (split.Length < 2) {
            Debug.Log("애니이벤트 형식 오류 : " + aniParams);
            return;
        }
        
        _StopAnimation(split[0], split[1]);
    }
    
    /// <summary>
    /// Loads Sounds/&lt;name&gt; from Resources on each call and plays it once at full volume,
    /// replacing the clip the AudioSource held.
    /// </summary>
    public void PlayAudio(string audioName) {
        AudioClip sndClip = Resources.Load("Sounds/" + audioName, typeof(AudioClip)) as AudioClip;
        if (!sndClip) {
            Debug.Log("오디오클립을 로딩 오류 : " + audioName);
            return;
        }
        if (!audio) {
            Debug.Log("오디오소스가 없습니다.");
            return;
        }
        
        audio.clip = sndClip;
        audio.loop = false;
        audio.volume = 1.0f;
        audio.Play();
    }
    
    public void StopAudio() {
        if (!audio) {
            Debug.Log("오디오소스가 없습니다.");
            return;
        }
        
        if (audio.isPlaying) {
            audio.Stop();
        }
    }
    
    /// <summary>
    /// The frame texture is loaded once, on first use. An unknown number clears the conversation,
    /// which hides the box.
    /// </summary>
    public void PlayConversation(string dialogNo) {
        Conversation conversation = DialogManager.GetConversation(dialogNo);
        if (null != conversation) {
            if (null == _dialogFrame) {
                string gui = PuzzleModel.GUIResolutionString;
                _dialogFrame = Resources.Load("GUI/" + gui + "/TextboxTalk", typeof(Texture)) as Texture;
                _dialogFrameRect = StratchRect.Bottom(0.5f, 1.0f, _dialogFrame);
            }
            
            _conversation = _dialogFont.SplitSentence(0.065f, 0.82f, 0.87f, 0.123f, conversation);
            _dialogIndex = 0;
        } else {
            Debug.Log("대화를 찾을 수 없습니다. " + dialogNo);
            _conversation = null;
        }
    }
    
    public void NextScene() {
        LoadScene(NextSceneName, NextFadeDuration);
    }
}
