/*
 * Runs the main menu: Start loads textures and places them for one of three resolution layouts,
 * and on the first entry of the process checks the stored phone identity against the current one.
 * OnGUI draws nothing until IsShowTermsOfUse is set. After that it runs one-time steps (ads and
 * notice, an install-coupon reward query, push setup) and then draws and handles the buttons.
 * Coupon work is a chain of server queries whose callbacks start the next step through dialogs
 * that receive this gameObject and a method name. The static flags outlive this component, so the
 * one-time steps are not repeated when the menu scene is loaded again.
 */
using UnityEngine;
using System.Collections;
using System;

public class MainMenu2 : BaseMenu {

  private const float _introDuration = 2.5f;
  private const float _fadeDuration  = 2f;
  private const float _moveDuration  = 0.5f;

  // GUISkin object defined in inspector
  public GUISkin SkinCustom;

  Texture _texMainTitle   = null;
  Rect    _rectMainTitle = new Rect();

  Texture _texMainBottomBg = null;
  Rect _rectMainBottomBg  = new Rect();

  Texture[] _texStartGame = new Texture[2];
  Rect _rectStartGame;

  Texture _texKakaoLink;
  Rect _rectKakaoLink;

  Texture _texFacebookLike;
  Rect _rectFacebookLike;

  Texture _tex8thVersion;
  Rect _rect8thVersion;

  /// <summary>
  /// Static, so the notice is shown at most once per process even if the menu is entered many
  /// times.
  /// </summary>
  static bool _isShowNotice = false;

  static bool _isFetchedFreeGold = false;
  bool _canOpenKakaoLink = false;

  bool _isPushed = false;

  public static bool IsShowTermsOfUse = false;
  /// <summary>
  /// Static and set only after the identity check passes, so a failed check is repeated on the next
  /// Start.
  /// </summary>
  static bool _enterStartOnlyOne = false;
  bool _enterIsShowTermsOfUse = false;
  bool _enterIsAppMintAndNotice = false;
  /// <summary>
  /// Static, unlike the other _enter flags, so push setup runs once per process while the other
  /// steps rerun on each menu instance.
  /// </summary>
  static bool _enterIsPushNotification = false;
  bool _enterIsInstallCoupon = false;
  /// <summary>
  /// Static slot filled by the FetchInstallCouponFromServer callbacks and polled by
  /// SendCouponToServer2; null means no serial has arrived yet.
  /// </summary>
  static string _couponSerial = null;
  /// <summary>
  /// Serial taken from the clipboard or from the server, used by ValidateInstallCoupon and
  /// FetchRegisgerInstallCouponFromServer in that order.
  /// </summary>
  string _enrollCouponSerial = null;

  protected override void Awake() {

    base.Awake();

    // The free-gold update is sent on the first Awake of the process only, because the flag is
    // static.
    if (!_isFetchedFreeGold) {
      OS.UpdateFreeGold();
      _isFetchedFreeGold = true;
    }

    OS.LogEvent("MainMenu");
  }

  void OnDestroy() {
    OS.HideAppMint();
  }

  protected override void Start () {

    base.Start();

    // Resources
    _texMainTitle = LoadTexture ("MainMenu_MainTitle");
    _rectMainTitle = StratchRect.TopByFixedScale (0.5f, 0f, _texMainTitle);

    _texStartGame[0] = LoadTexture ("MainMenu_StartButton0");
    _texStartGame[1] = LoadTexture ("MainMenu_StartButton1");
    _rectStartGame = StratchRect.CenterByFixedScale (0.5f, GetResolution<float>(0.69f, 0.69f, 0.667f), _texStartGame[0]);

    _texFacebookLike = LoadTexture ("MainMenu_Like_English");
    _rectFacebookLike = GetResolution<Rect>(
      StratchRect.Bottom (0.13f, 0.88f, _texFacebookLike),  // 480x720
      StratchRect.Bottom (0.152f, 0.875f, _texFacebookLike),// 768x1280
      StratchRect.Bottom (0.125f, 0.89f, _texFacebookLike)  // 1080x1920
    );

    _texKakaoLink = LoadTexture ("MainMenu_KakaoTalk");
    _rectKakaoLink = GetResolution<Rect>(
      StratchRect.Bottom (0.425f, 0.88f, _texKakaoLink),  // 480x720
      StratchRect.Bottom (0.415f, 0.875f, _texKakaoLink), // 768x1280
      StratchRect.Bottom (0.455f, 0.89f, _texKakaoLink)   // 1080x1920
    );
    // The link button is drawn and install coupons are queried only when the model allows it and
    // OS.CanOpenKakaoLink returns true.
    _canOpenKakaoLink = PuzzleModel.UseKakaoTalk && OS.CanOpenKakaoLink();

    _texMainBottomBg = LoadTexture ("MainMenu_BottomGears");
    _rectMainBottomBg = StratchRect.BottomByFixedScale (0.5f, 1f, _texMainBottomBg);

    // The version texture is chosen by market name, so each market needs its own Common_Version_
    // texture.
    _tex8thVersion = LoadTexture ("Common_Version_" + PuzzleModel.NameOfMarket);
    _rect8thVersion = GetResolution<Rect>(
      StratchRect.Right (0.97f, 0.875f, _tex8thVersion),  // 480x720
      StratchRect.Right (0.94f, 0.865f, _tex8thVersion),  // 768x1280
      StratchRect.Right (0.97f, 0.885f, _tex8thVersion)   // 1080x1920
    );

    InitBottomIcon (false);

    Background.guiTexture.texture = LoadTexture ("MainMenu_BackGroundPlate");

    if (!_enterStartOnlyOne) {

      Vector2 quantized = PuzzleModel.QuantizeResolution ();
      int quantizedWidth = System.Convert.ToInt32 (quantized.x);
      int quantizedHeight = System.Convert.ToInt32 (quantized.y);
      Debug.Log ("Save Path = " + PuzzleModel.Singleton.StoredFileName);
      Debug.Log ("Screen Resolution =" + quantizedWidth + "x" + quantizedHeight + " (" + Screen.width + "x" + Screen.height + ")");
      Debug.Log ("Resolution Scale = " + PuzzleModel.GUIResolution.x + "x" + PuzzleModel.GUIResolution.y);
      Debug.Log ("Language = [" + PuzzleModel.Language () + "]");

      Debug.Log ("USER ID = " + PuzzleModel.Singleton.ClientUser.ID);

      // Case: CheckPMID is on and the stored PMID is a real value that differs from the current
      // one. The dialog's only button calls TerminateImmediately, and the return skips the save
      // below.
      if (PuzzleModel.CheckPMID && !PuzzleModel.Singleton.PMID.Equals("NO PMID") && !PuzzleModel.Singleton.PMID.Equals(PuzzleModel.PMIDNow)) {
        OS.ShowDialog (DialogManager.GetSentence("DIA-DIFF-PHONE"),
                       DialogManager.GetSentence("DIA-DIFF-PHONE-END"),
                       DialogManager.GetSentence("DIA-YES"),
                       gameObject,
                       "TerminateImmediately");
        return; 
      }

      // For example, a stored PMID of "NO PMID" passes the check above and is overwritten here
      // with the current value, together with the phone number, and then saved.
      if (!PuzzleModel.Singleton.PhoneNumber.Equals(PuzzleModel.PhoneNumberNow) ||
          !PuzzleModel.Singleton.PMID.Equals(PuzzleModel.PMIDNow)) {
        PuzzleModel.Singleton.PhoneNumber = PuzzleModel.PhoneNumberNow;
        PuzzleModel.Singleton.PMID        = PuzzleModel.PMIDNow;
        PuzzleModel.Singleton.SaveToFileForMenu ();
      }

      _enterStartOnlyOne = true;
    }
  }

  void ShowNotice() {
    if (!_isShowNotice) {
      _isShowNotice = true;
      OS.ShowNotice ();
    }
  }

  public void TerminateImmediately(string message) {
    OS.TerminatePuzzle ();
  }

  /// <summary>
  /// BaseMenu's per-frame Update is held back until the terms of use have been accepted.
  /// </summary>
  protected override void Update() {
    if (IsShowTermsOfUse) {
      base.Update ();
    }
  }

  protected override void OnGUI() {

    GUI.skin = SkinCustom;
    GUILayout.BeginArea (new Rect (0, 0, Screen.width, Screen.height));

    if (!IsShowTermsOfUse) {
      if (!(_enterIsShowTermsOfUse)) {
        if (!IsShowTermsOfUse && !_enterIsShowTermsOfUse) {
          // Without a network connection nothing happens, and the terms step is tried again on
          // every OnGUI call until a connection exists.
          if (OS.IsConnectedNetwork ()) {
            if (PuzzleModel.Language().Equals("Korean")) {
              // For Korean the plugin shows its terms screen, and IsShowTermsOfUse is not set
              // here; for any other language the terms are treated as accepted at once.
              ElvitecAndroidPlugin.ShowTermsOfUse ();
            } else {
              IsShowTermsOfUse = true;
            }
            _enterIsShowTermsOfUse = true;
          }
        }
      }
    }
    else {
      // Each _enter flag makes its step run on the first OnGUI call after the terms are accepted,
      // not on every frame.
      if (!_enterIsAppMintAndNotice) {
        OS.ShowAppMint ();
        ShowNotice ();
        _enterIsAppMintAndNotice = true;
      }

      if (!_enterIsInstallCoupon) {
        // The reward query needs a server user number above zero and a usable link. The flag is
        // set either way, so the check is not repeated.
        if (_canOpenKakaoLink && 0 < PuzzleModel.Singleton.ClientUser.ClientUserNo) {
          ReceivePublishInstallCouponFromServer ();
        }
        _enterIsInstallCoupon = true;
      }

      if (!_enterIsPushNotification) {
        if (PuzzleModel.Singleton.UsePushMessage==1) {
          OS.SetPushNotification ();
        }
        _enterIsPushNotification = true;
      }

      GUI.DrawTexture (_rectMainTitle, _texMainTitle);
      GUI.DrawTexture (_rectMainBottomBg, _texMainBottomBg);

      if (StratchGUI.Button (_rectStartGame, _texStartGame [0], _texStartGame [1])) {
      
        // _isPushed stops repeated clicks during the 0.7 second scene transition from reloading
        // and saving again.
        if (!_isPushed) {
          // The client data of slot 0 is loaded, marked as no longer first, and saved before
          // SelectFloorMenu is loaded. The current scene is pushed so it can be returned to.
          PuzzleModel.Singleton.ClientSlotNo = 0;
          PuzzleModel.Singleton.LoadFromFileForClientData ();
          PuzzleModel.Singleton.SaveToFileForMenu ();
          PuzzleModel.Singleton.ClientData.IsFirst = false;
          PuzzleModel.Singleton.SaveToFileForClientData ();

          PushSceneHistory(Application.loadedLevelName);
          LoadScene ("SelectFloorMenu", 0.7f);
          Debug.Log("Load SelectFloorMenu");
          _isPushed = true;
        }
      }

      if (StratchGUI.Button (_rectFacebookLike, _texFacebookLike)) {
        string urlOnBrowser;
        // The language picks which of the two pages opens in the browser.
        if (PuzzleModel.Language().Equals("Korean"))
          urlOnBrowser = "http://social.example/puzzlegame.kr";
        else
          urlOnBrowser = "http://social.example/puzzlegame.global";
        OS.ShowWebBrowser(urlOnBrowser);
      }

      if (_canOpenKakaoLink && StratchGUI.Button (_rectKakaoLink, _texKakaoLink)) {
        OS.ShowDialog (DialogManager.GetSentence("KAKAOLINK_COUPON_ISSUE"), 
                       DialogManager.GetSentence("KAKAOLINK_COUPON_ISSUE_CONTENT"), 
                       DialogManager.GetSentence("DIA-YES"), 
                       DialogManager.GetSentence("DIA-NO"), 
                       this.gameObject, 
                       "SendCouponToServer"
                       );
      }
      GUI.DrawTexture (_rect8thVersion, _tex8thVersion);

      DrawBottomIcon (false);
    }

    GUILayout.EndArea ();
    
    base.OnGUI();
  }

  /// <summary>
  /// The dialog from the link button passes the pressed label. Only "Yes" fetches a serial, and the
  /// coroutine then waits for it.
  /// </summary>
  public void SendCouponToServer(string selectedButton) {

    if (selectedButton == "Yes") {
      FetchInstallCouponFromServer ();
      StartCoroutine (SendCouponToServer2 ());
    }
  }

  /// <summary>
  /// Polls _couponSerial once per frame. If the server callback sets it within 20 seconds of summed
  /// deltaTime, the link message is sent; otherwise the coroutine ends silently.
  /// </summary>
  IEnumerator SendCouponToServer2() {

    float elapsedTime = 0f;
    while (_couponSerial == null) {
      elapsedTime += Time.deltaTime;
      if (elapsedTime >= 20f) {
        break;
      }
      yield return 0;
    }

    // Example: a serial arrives after 1.2 seconds, so "AAA" in the message is replaced by that
    // serial. The slot is cleared before the link opens, so a later press waits for a new serial.
    if (_couponSerial != null) {
      string message = DialogManager.GetSentence("KAKAOLINK_MESSSAGE").Replace("AAA", _couponSerial.ToString ());
      string bodyOfKakao = DialogManager.GetSentence ("KAKAOLINK_TO_FRIENDS") + "\n----------------\n" + message;
      _couponSerial = null;
      KakaoLink.OpenKakaoLink (bodyOfKakao);
    }
  }

  void FetchInstallCouponFromServer() {

    // Succeed!
    PuzzleObject.PostQueryProcess postQueryProcess = delegate(PuzzleObject thisObj) {
      PublishInstallCoupon queryObj = thisObj as PublishInstallCoupon;
      _couponSerial = queryObj.Serial;
      Debug.Log ("FETCHED COUPON = " + _couponSerial);
    };

    // Error!
    PuzzleObject.ErrorProcess failureProcess = delegate(PuzzleObject thisObj, string errorMessage) {
      _couponSerial = null;
      Debug.Log("ERROR FETCH A COUPON.");
    };

    // Cleared before the query so that SendCouponToServer2, started right after this method
    // returns, cannot pick up an old serial.
    _couponSerial = null;

    // Query to Server
    PublishInstallCoupon query = new PublishInstallCoupon (PuzzleModel.Singleton.ClientUser);
    StartCoroutine (query.QueryToServer ("PublishInstallCoupon",
      "FETCH COUPON FROM SERVER.",
      postQueryProcess,
      failureProcess));
  }

  void ReceivePublishInstallCouponFromServer() {

    // Succeed!
    PuzzleObject.PostQueryProcess postQueryProcess = delegate(PuzzleObject thisObj) {
      // Received coupon gold is added and saved only when the server reports more than zero.
      ReceivePublishCoupon queryObj = thisObj as ReceivePublishCoupon;

      if (0 < queryObj.TotalGold) {

        PuzzleModel.Singleton.ClientData.Gold += queryObj.TotalGold;
        PuzzleModel.Singleton.SaveToFileForClientData ();

        {
          string bodyOfKakao = DialogManager.GetSentence ("KAKAOLINK_REWARD_CONTENT").Replace ("AAA", queryObj.ReceivedCouponCount.ToString ()).Replace ("BBB", queryObj.TotalGold.ToString ());
          OS.ShowDialog (DialogManager.GetSentence ("KAKAOLINK_REWARD"),
            bodyOfKakao,
            "Ok",
            gameObject,
            "DummyMethod");
        }
      }

      // This runs whether gold was received or not: a user who has not used an install coupon has
      // the clipboard checked for a serial, and a match is sent for validation.
      if (!PuzzleModel.Singleton.ClientUser.UsedInstallCoupon) {
        string clipString = OS.GetClieboardText ();
        clipString = OptionsMenu.ExtractCouponSerial (clipString);
        if (!string.IsNullOrEmpty (clipString)) {
          _enrollCouponSerial = clipString;
  
          this.ValidateInstallCoupon ();
        }
      }

      Debug.Log (
        "RECEIVE PUBLISH COUPON " + queryObj.TotalGold + " GOLD FROM " + queryObj.ReceivedCouponCount + " FRIENDS."
      );
    };

    // Error!
    PuzzleObject.ErrorProcess failureProcess = delegate(PuzzleObject thisObj, string errorMessage) {
      Debug.Log("ERROR RECEIVE PUBLISH COUPON.");
    };

    // Query to Server
    ReceivePublishCoupon query = new ReceivePublishCoupon (PuzzleModel.Singleton.ClientUser);
    StartCoroutine (query.QueryToServer ("ReceivePublishInstallCoupon",
      "QUERY RECEIVE PUBLISH COUPON.",
      postQueryProcess,
      failureProcess));
  }

  void ValidateInstallCoupon() {

    // Succeed!
    PuzzleObject.PostQueryProcess postQueryProcess = delegate(PuzzleObject thisObj) {
      ValidateInstallCoupon queryObj = thisObj as ValidateInstallCoupon;

      // Only a validated serial leads to the register dialog. Its Yes/No label goes to
      // FetchRegisgerInstallCouponFromServer, and the serial stored here is the one that method
      // sends.
      if (queryObj.IsValidated) {
        _enrollCouponSerial = queryObj.Serial;
        string bodyOfKakao = DialogManager.GetSentence ("KAKAOLINK_COUPON_REGISTER_CONTENT").Replace ("AAA", queryObj.Serial.ToString ());
        OS.ShowDialog (DialogManager.GetSentence ("KAKAOLINK_COUPON_REGISTER"),
          bodyOfKakao,
          DialogManager.GetSentence ("DIA-YES"),
          DialogManager.GetSentence ("DIA-NO"),
          gameObject,
          "FetchRegisgerInstallCouponFromServer");
      }

      Debug.Log (
        "CHECK COUPON " + queryObj.Serial + " Is " + queryObj.IsValidated.ToString ()
      );
    };

    // Error!
    PuzzleObject.ErrorProcess failureProcess = delegate(PuzzleObject thisObj, string errorMessage) {
      Debug.Log("ERROR CHECK COUPON.");
    };

    // Query to Server
    ValidateInstallCoupon query = new ValidateInstallCoupon (PuzzleModel.Singleton.ClientUser);
    query.Serial = _enrollCouponSerial;
    StartCoroutine (query.QueryToServer ("ValidateInstallCoupon",
      "CHECK RECEIVE PUBLISH COUPON.",
      postQueryProcess,
      failureProcess));
  }

  /// <summary>
  /// Registers _enrollCouponSerial when the dialog answer is "Yes".
  /// </summary>
  void FetchRegisgerInstallCouponFromServer(string message) {

    if (message == "Yes") {

      // Succeed!
      PuzzleObject.PostQueryProcess postQueryProcess = delegate(PuzzleObject thisObj) {
        RegisterCoupon queryObj = thisObj as RegisterCoupon;

        // Gold is granted only for State 0 with more than zero gold. UsedInstallCoupon is then
        // saved, which stops later clipboard checks in ReceivePublishInstallCouponFromServer.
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
        }


        // The serial is cleared after every reply, successful or not, and also on failure.
        _enrollCouponSerial = null;


        Debug.Log (
          "RECEIVE REGISTER COUPON " + queryObj.ReceivedGold + " GOLD FROM FRIENDS (State=" + queryObj.State + ")"
        );
      };

      // Error!
      PuzzleObject.ErrorProcess failureProcess = delegate(PuzzleObject thisObj, string errorMessage) {
        _enrollCouponSerial = null;
        Debug.Log("ERROR FETCH REGISTER COUPON.");
      };

      // Query to Server
      RegisterCoupon query = new RegisterCoupon (PuzzleModel.Singleton.ClientUser);
      query.Serial = _enrollCouponSerial;
      StartCoroutine (query.QueryToServer ("ReceiveInstallCoupon",
        "QUERY REGISTER COUPON.",
        postQueryProcess,
        failureProcess));
    }
  }
}
