/*
 * Runs the options screen. Update turns a one-finger drag on the slider knob into a saved volume
 * and plays a looping sound while the knob is held. OnGUI draws the descriptions, the slider and
 * the credits button. Only for a registered user who can use the link and has not used an install
 * coupon, it also draws a coupon field prefilled from the clipboard. Tapping that field opens the
 * on-screen keyboard, and the finished text is matched against the serial pattern and registered
 * with the server. ExtractCouponSerial is public and static, so other menus use the same pattern.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

public class OptionsMenu : BaseMenu {
  
  // GUISkin object defined in inspector
  public GUISkin SkinCustom;

  protected override void Awake() {
    base.Awake();
  }
  
  Texture _texBottomBackground;
  Rect _rectBottomBackground;

  Rect _rectCreditsButton;
  Texture[] _texCreditsButton = new Texture [2];

  Rect _rectCouponButton;
  Texture[] _texCouponButton = new Texture [2];

  Rect     _rectVolumn;
  Texture[] _texVolumn = new Texture[2];
  /// <summary>
  /// Start and end of the slider track as fractions of the screen width, picked for the current
  /// resolution layout.
  /// </summary>
  float[] _regionVolumn = new float[2];

  string _strCreditDesc;
  string _strVolumnDesc;
  string _couponSerial = null;
  bool _canOpenKakaoLink = false;

  bool _isPushed = false;
  /// <summary>
  /// Last touch position applied to the volume, used to skip recomputing and saving while the
  /// finger stays still.
  /// </summary>
  Vector2 _touchMovePoint = Vector2.zero;

  TouchScreenKeyboard _keyboard = null;

  bool _isLoading = false;

  protected override void Start() {
    base.Start();

    // Example: GUIResolution.y 1280 on a 1280-pixel screen with FontSize 40 gives 1 * 0.18 * 40 =
    // 7.2, rounded to a leading of 7.
    _dialogFont.Leading = Mathf.RoundToInt((PuzzleModel.GUIResolution.y / Screen.height) * 0.18f * _dialogFont.FontSize);

    InitBottomIcon (true);

    _canOpenKakaoLink = PuzzleModel.UseKakaoTalk && OS.CanOpenKakaoLink ();

    string clipString = OS.GetClieboardText ();
    _couponSerial = string.IsNullOrEmpty (clipString) ? null : ExtractCouponSerial (clipString);

    string texName = null;
    // Uses the same condition as the coupon block in OnGUI, so the plate with the coupon area is
    // shown only when that block is drawn.
    if (_canOpenKakaoLink && !PuzzleModel.Singleton.ClientUser.UsedInstallCoupon && 0 < PuzzleModel.Singleton.ClientUser.ClientUserNo) {
      texName = "OptionMenu_BackGroundPlate_Coupon";
    } else {
      texName = "OptionMenu_BackGroundPlate";
    }
    Background.guiTexture.texture = LoadTexture (texName);

    _texBottomBackground = LoadTexture ("Common_BottomGears");
    _rectBottomBackground = StratchRect.BottomByFixedScale (0.5f, 1f, _texBottomBackground);

    _texCreditsButton [0] = LoadTexture ("OptionMenu_OKButton0");
    _texCreditsButton [1] = LoadTexture ("OptionMenu_OKButton1");
    _rectCreditsButton = StratchRect.Center (0.5f, 0.555f, _texCreditsButton [0]);

    _texVolumn[0] = LoadTexture("OptionMenu_VolumeSlider0");
    _texVolumn[1] = LoadTexture("OptionMenu_VolumeSlider1");
    _texCouponButton [0] = LoadTexture ("OptionMenu_SignUpButton0");
    _texCouponButton [1] = LoadTexture ("OptionMenu_SignUpButton1");
    _rectCouponButton = StratchRect.Center (0.5f, 0.77f, _texCouponButton[0]);

    _regionVolumn[0] = GetResolution<float> ( 0.402f,
                                              0.415f, 
                                              0.392f);
    _regionVolumn[1] = GetResolution<float> ( 0.862f,
                                              0.826f, 
                                              0.906f);
    _rectVolumn = StratchRect.Center(
      this._volumnPosition(PuzzleModel.Singleton.Volumn), _texVolumn[0]
    );

    _strVolumnDesc = DialogManager.GetSentence("OPATION_VOLUMN_DESC");
    _strCreditDesc = DialogManager.GetSentence("OPTION_CREDIT_DESC");
  }

  /// <summary>
  /// Clamps the volume to 0..1 and interpolates along the track. Example on the 480x720 layout:
  /// volume 0.5 gives x = 0.402 + 0.46 * 0.5 = 0.632 at y = 0.293.
  /// </summary>
  Vector2 _volumnPosition(float volumn) {
    float singleYPosition = GetResolution<float>(
      0.293f, 
      0.292f,
      0.29f
    );
    float pos = Mathf.Max(0f, Mathf.Min(1f, volumn));

    return new Vector2(
      _regionVolumn[0] + (_regionVolumn[1] - _regionVolumn[0]) * pos, 
      singleYPosition);
  }

  protected override void Update() {

    base.Update();

    int fingerCount = GetTouchCount ();
    Vector2 touchPoint = (fingerCount==1) ? GetTouchPosition (0) : Vector2.zero;
    // Only single-finger touches above the bottom tenth of the screen count; touch y is measured
    // from the bottom.
    if (fingerCount==1 && (0.1f * Screen.height < touchPoint.y)) {
      if (!_isPushed) {
        // The y value is flipped because GUI rects measure y from the top. A drag begins only when
        // the first touch lands on the knob.
        if (_rectVolumn.Contains (new Vector2 (touchPoint.x, Screen.height - touchPoint.y))) {
          _isPushed = true;
        }
      } else {
        if (!touchPoint.Equals (_touchMovePoint)) {
          float startX = _regionVolumn[0] * Screen.width;
          float endX   = _regionVolumn[1] * Screen.width;
          // Example at 480 wide: the track runs from 192.96 to 413.76 pixels, so a touch at x
          // 303.36 gives (303.36 - 192.96) / 220.8 = 0.5. The result is clamped, so dragging past
          // an end gives 0 or 1.
          float pos = touchPoint.x - (_regionVolumn[0] * Screen.width);
          pos = pos / (endX - startX);
          pos = Mathf.Max (0f, Mathf.Min (1f, pos));

          PuzzleModel.Singleton.Volumn    = pos;
          this._rectVolumn                = StratchRect.Center (this._volumnPosition(PuzzleModel.Singleton.Volumn), _texVolumn[0]);
          this._touchMovePoint            = touchPoint;
          PuzzleModel.Singleton.SaveToFileForMenu ();
        }
        if (_isPushed) {
          if (null == audio.clip) {
            audio.clip = Resources.Load ("Sounds/Effect/complete_gear_go", typeof(AudioClip)) as AudioClip;
          }
          if (!audio.isPlaying) {
            audio.loop = true;
            audio.volume = 1f;
            audio.Play ();
          }
        }
      }
    } else {
      // Lifting the finger or touching with more fingers ends the drag and stops the looping
      // sound.
      if (_isPushed) {
        _isPushed = false;
        if (audio.isPlaying) {
          audio.Stop ();
        }
      }
    }

  }

  protected override void OnGUI() {

    GUI.skin = SkinCustom;
    GUILayout.BeginArea(new Rect (0,0,Screen.width,Screen.height));
    
    DrawMyScoreOnGUI ();

    GUI.DrawTexture (_rectBottomBackground, _texBottomBackground);

    {
      float padding = GetResolution<float>(
        0.12f,
        0.158f,
        0.075f
      );

      float rightEdge = GetResolution<float>(
        0.78f,
        0.69f,
        0.85f
      );

      _dialogFont.DrawStringOnGUIAtRatioPosition (padding, 0.27f,  0.78f, 0.1f, 
        _strVolumnDesc, 0, true);

      _dialogFont.DrawStringOnGUIAtRatioPosition (padding, 0.425f, rightEdge, 0.1f, 
        _strCreditDesc, 0, true);
    }

    GUI.DrawTexture (_rectVolumn, _isPushed ? _texVolumn [1] : _texVolumn [0]);

    // _isLoading stops a second click from loading credits again during the transition. The
    // credits menu is told not to return to the main menu on its own.
    if (StratchGUI.Button (_rectCreditsButton, _texCreditsButton [0], _texCreditsButton [1]) && !_isLoading) {
      _isLoading = true;
      PushSceneHistory("OptionsMenu");
      CreditsMenu2.AutoReturnToMainMenu = false;
      LoadScene ("CreditsMenu", 0.7f);
      Debug.Log("Load ShopMenu");
    }

    if (_canOpenKakaoLink && !PuzzleModel.Singleton.ClientUser.UsedInstallCoupon && 0 < PuzzleModel.Singleton.ClientUser.ClientUserNo) {

      string drawText = (_couponSerial==null) ? "" : _couponSerial;
      float padding = GetResolution<float>(
        0.12f,
        0.158f,
        0.075f
      );

      float rightEdge = GetResolution<float>(
        0.78f,
        0.69f,
        0.85f
      );

      _dialogFont.DrawStringOnGUIAtRatioPosition (padding, 0.685f, rightEdge, 0.1f, 
        drawText, 0, true);

      if (StratchGUI.Button (_rectCouponButton, _texCouponButton [0], _texCouponButton [1]) && !_isLoading) {
        // The keyboard opens with the current serial, which can be empty, so the user can edit it.
        _keyboard = TouchScreenKeyboard.Open (drawText, TouchScreenKeyboardType.Default, false, true, false, false);
      }

      // The keyboard is dropped once it is done, so its text is handled only once. Text that does
      // not match the pattern is not sent.
      if (_keyboard != null && _keyboard.done) {
        _couponSerial = ExtractCouponSerial (_keyboard.text);
        if (_couponSerial != null) {
          FetchRegisgerInstallCouponFromServer ();
        }
        _keyboard = null;
      }
    }

    {
      DrawBottomIcon (true);
    }

    GUILayout.EndArea ();
    
    base.OnGUI();
  }

  /// <summary>
  /// Returns the first run of 4 to 8 groups of four lowercase hex digits joined by dashes, such as
  /// "ab12-cd34-ef56-7890" (19 characters, the shortest allowed). Uppercase digits do not match,
  /// and text with no match returns null because the match length is 0.
  /// </summary>
  public static string ExtractCouponSerial(string text) {

    Match cMatch = Regex.Match (text, @"([a-f0-9]{4}-){3,7}[a-f0-9]{4}");
    if (cMatch.Value != null && 19 <= cMatch.Length) {
      return cMatch.Value;
    }
    return null;
  }

  void FetchRegisgerInstallCouponFromServer() {

    // Succeed!
    PuzzleObject.PostQueryProcess postQueryProcess = delegate(PuzzleObject thisObj) {
      RegisterCoupon queryObj = thisObj as RegisterCoupon;

      // Reply cases: State 0 with more than zero gold grants the gold, marks the coupon used and
      // swaps in the plain background plate. States 1 and 2 show different error texts. Any other
      // state shows no dialog.
      if (0 < queryObj.ReceivedGold &&  queryObj.State == 0) {
        PuzzleModel.Singleton.ClientData.Gold += queryObj.ReceivedGold;
        PuzzleModel.Singleton.SaveToFileForClientData ();

        PuzzleModel.Singleton.ClientUser.UsedInstallCoupon = true;
        PuzzleModel.Singleton.SaveToFileForClientUser();

        this.PrefetchProtectedGold ();

        {
          string bodyOfKakao = DialogManager.GetSentence ("KAKAOLINK_COUPON_REWARD_CONTENT").Replace ("AAA", queryObj.ReceivedGold.ToString ());
          OS.ShowDialog (
            DialogManager.GetSentence ("KAKAOLINK_COUPON_REGISTER"),
            bodyOfKakao,
            "Ok",
            gameObject,
            "DummyMethod"
          );
        }

        Background.guiTexture.texture = LoadTexture ("OptionMenu_BackGroundPlate");

      } else if (queryObj.State == 1) {

        OS.ShowDialog (
          DialogManager.GetSentence ("KAKAOLINK_COUPON_REGISTER_ERROR"),
          DialogManager.GetSentence ("KAKAOLINK_COUPON_REGISTER_ERROR_0"),
          "Ok",
          gameObject,
          "DummyMethod"
        );

      } else if (queryObj.State == 2) {

        OS.ShowDialog (
          DialogManager.GetSentence ("KAKAOLINK_COUPON_REGISTER_ERROR"),
          DialogManager.GetSentence ("KAKAOLINK_COUPON_REGISTER_ERROR_1"),
          "Ok",
          gameObject,
          "DummyMethod"
        );
      }

      Debug.Log (
        "RECEIVE REGISTER COUPON " + queryObj.ReceivedGold + " GOLD FROM FRIENDS (State=" + queryObj.State + ")"
      );
    };

    // Error!
    PuzzleObject.ErrorProcess failureProcess = delegate(PuzzleObject thisObj, string errorMessage) {
      // A failed query shows a connection-check dialog; _couponSerial is kept, so the field still
      // shows the entered serial.
      Debug.Log("ERROR FETCH REGISTER COUPON.");
      OS.ShowDialog (
        DialogManager.GetSentence ("KAKAOLINK_COUPON_REGISTER_ERROR"),
        DialogManager.GetSentence ("CHECK_CONNECTION"),
        "Ok",
        gameObject,
        "DummyMethod"
      );
    };

    // Query to Server
    RegisterCoupon query = new RegisterCoupon (PuzzleModel.Singleton.ClientUser);
    query.Serial = _couponSerial;
    StartCoroutine (query.QueryToServer ("ReceiveInstallCoupon",
      "QUERY REGISTER COUPON.",
      postQueryProcess,
      failureProcess));
  }
}
