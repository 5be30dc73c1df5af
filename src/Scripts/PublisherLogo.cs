/*
 * Splash scene that picks a GUI resolution, copies its Inspector settings into PuzzleModel, shows
 * the publisher logo and then moves to the "DeveloperLogo" scene. Start looks for one known
 * texture in ten resolution folders under Resources and keeps the first resolution that fits the
 * screen. If none is found it shows an error dialog and stops before any setup. OnGUI waits for
 * IsArmOK to be true. On the first frame after that it starts a 2.5 second delay before the next
 * scene loads, starts the PID fetch, and (outside debug mode) starts the rooting check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PublisherLogo : BaseMenu
{
    /// <summary>
    /// These Inspector settings have no effect on their own; Start copies each into a PuzzleModel
    /// static, and Currency is stored there as a string.
    /// </summary>
    public bool IsDebugging = false;
    public TypeOfMarket TypeOfStore;
    public bool IsOnlyKorean = false;
    public bool CheckPMID = false;
    public bool UseARM = false;
    public string AppType;
    public TypeOfCurrency Currency = TypeOfCurrency.Won;
    public bool UseKakaoTalk = true;

    private Texture _texture;
    private bool _enterNextScene = false;
    /// <summary>
    /// These two flags are static, while _enterNextScene belongs to the instance, so the PID fetch
    /// and rooting check run at most once per process even if this scene is loaded again.
    /// </summary>
    private static bool _enterFetchPID = false;
    private static bool _enterRooting = false;

    /// <summary>
    /// Start sets this to true unless UseARM is set and the market is the one that calls ApplyARM.
    /// Until it is true, OnGUI draws no logo and starts no scene change.
    /// </summary>
    public static bool IsArmOK = false;

    /// <summary>
    /// The empty body never calls base.Awake, so BaseMenu's Awake does not run for this scene.
    /// </summary>
    protected override void Awake()
    {
    }

    protected override void Start ()
    {
        // init resolution
        List<Vector2> resolution = new List<Vector2>();
        // A resolution counts as available when its folder holds this texture. Candidates are
        // checked roughly from largest to smallest, and that order matters because the loop below
        // takes the first one that fits.
        if (Resources.Load("GUI2/800x1280/Common_BottomIcon_Back", typeof(Texture)))
            resolution.Add(new Vector2(800, 1280));
        if (Resources.Load("GUI2/768x1280/Common_BottomIcon_Back", typeof(Texture)))
            resolution.Add(new Vector2(768, 1280));
        if (Resources.Load("GUI2/768x1024/Common_BottomIcon_Back", typeof(Texture)))
            resolution.Add(new Vector2(768, 1024));
        if (Resources.Load("GUI2/720x1280/Common_BottomIcon_Back", typeof(Texture)))
            resolution.Add(new Vector2(720, 1280));
        if (Resources.Load("GUI2/640x960/Common_BottomIcon_Back", typeof(Texture)))
            resolution.Add(new Vector2(640, 960));
        if (Resources.Load("GUI2/600x1024/Common_BottomIcon_Back", typeof(Texture)))
            resolution.Add(new Vector2(600, 1024));
        if (Resources.Load("GUI2/540x960/Common_BottomIcon_Back", typeof(Texture)))
            resolution.Add(new Vector2(540, 960));
        if (Resources.Load("GUI2/480x854/Common_BottomIcon_Back", typeof(Texture)))
            resolution.Add(new Vector2(480, 854));
        if (Resources.Load("GUI2/480x800/Common_BottomIcon_Back", typeof(Texture)))
            resolution.Add(new Vector2(480, 800));
        if (Resources.Load("GUI2/320x480/Common_BottomIcon_Back", typeof(Texture)))
            resolution.Add(new Vector2(320, 480));

        // user filtering
        if (resolution.Count == 0)
        {
            // With no folder present, the method returns here, so base.Start, the PuzzleModel
            // setup and the logo load are all skipped.
            ShowFatalError();
            return;
        }
        else if (resolution.Count == 1)
            PuzzleModel.GUIResolution = resolution[0];
        else
        {
            Vector2 selected = Vector2.zero;
            // This takes the first candidate that fits the screen in both width and height. For
            // example, on a 720x1280 screen, 800x1280, 768x1280 and 768x1024 are too wide, so
            // 720x1280 is chosen.
            foreach (Vector2 candidate in resolution)
            {
                if (candidate.x <= Screen.width && candidate.y <= Screen.height)
                {
                    selected = candidate;
                    break;
                }
            }

            // Vector2.zero means no candidate fit. A screen smaller than every available folder
            // gets the same error as having no folders at all.
            if (selected.Equals(Vector2.zero))
            {
                ShowFatalError();
                return;
            }
            else
                PuzzleModel.GUIResolution = selected;
        }
        base.Start ();

        PuzzleModel.IsDebugging = IsDebugging;
        PuzzleModel.TypeOfMarket = TypeOfStore;
        PuzzleModel.IsOnlyKorean = IsOnlyKorean;
        PuzzleModel.CheckPMID = CheckPMID;

		// Any currency other than Won is stored as "Dollar".
		switch (Currency)
		{
			case TypeOfCurrency.Won:
				PuzzleModel.Currency = "Won";
				break;
			default:
				PuzzleModel.Currency = "Dollar";
				break;
		}

        PuzzleModel.UseKakaoTalk = UseKakaoTalk;
		PuzzleModel.AppType = AppType;
		PuzzleModel.PhoneNumberNow = OS.GetPhoneNumber();
		PuzzleModel.PMIDNow = OS.CreatePMID();

        //무료 골드 입력
        OS.InitFreeGold();

		// Logo progress
		_texture = LoadTexture ("PublisherLogo");

		PuzzleModel.Singleton.LoadFromFileForMenu();

	    // Only in this case is IsArmOK left unchanged here, so the logo waits for it to be set to
	    // true.
	    if(UseARM && PuzzleModel.TypeOfMarket == TypeOfMarket.Tstore)
        {
            IAPTstore.ApplyARM();
        }
        else
	    {
	        IsArmOK = true;
	    }
	}

    /// <summary>
    /// The empty body never calls base.Update, so BaseMenu's Update does not run here.
    /// </summary>
    protected override void Update ()
    {
    }

    private void ShowFatalError()
    {
        // The dialog's callback target is "DummyMethod" on this object.
        OS.ShowDialog("Error !!", "No Supported Resolution", "OK", gameObject, "DummyMethod");
    }

	private IEnumerator DelayExecute(float second)
	{
		yield return new WaitForSeconds(second);
		// This runs once, after the given delay in seconds; OnGUI starts it with 2.5.
		LoadScene("DeveloperLogo", 0.7f);
	}

	protected override void OnGUI ()
	{
	    if(IsArmOK)
        {
            // draw texture
            GUI.DrawTexture(StratchRect.CenterByFixedScale(0.5f, 0.5f, _texture), _texture);

            // load next scene
            if (!_enterNextScene)
            {
                camera.backgroundColor = Color.white;
                StartCoroutine(DelayExecute(2.5f));
                _enterNextScene = true;
            }

            if (!_enterFetchPID)
            {
                StartCoroutine(IAPBase.FetchPIDsFromElvitec());
                _enterFetchPID = true;
            }
        
            // The rooting check is skipped entirely while debugging; the static flag is not set
            // then, so it can still run later if debugging is turned off.
            if(!_enterRooting && !PuzzleModel.IsDebugging)
            {
                OS.RunRootingPhoneCheck();
                _enterRooting = true;
            }
        }
        base.OnGUI();
	}
}
