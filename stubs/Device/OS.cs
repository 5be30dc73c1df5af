// Stand-in for the native device bridge OS (Android/iOS plugin, not shipped): dialogs, browser,
// Kakao link, ads and device values kept as plain static state that the host reads and sets.
using UnityEngine;

public static class OS
{
    public class DeviceDialog
    {
        public string Title, Message;
        public string[] Buttons;
        public GameObject Target;
        public string Callback;
    }

    // The dialog on screen (null when none); AnswerDialog closes it.
    public static DeviceDialog OpenDialog { get; private set; }
    public static bool TerminateRequested;
    public static bool KakaoLinkAvailable = true;
    public static string Clipboard = System.Environment.GetEnvironmentVariable("WATCHMENDER_CLIPBOARD") ?? string.Empty;   // what the device holds at start
    public static string BundleIdentifier { get { return "com.example.watchmender"; } }

    public static void ShowDialog(string title, string msg, string yes, GameObject target, string callback)
    {
        OpenDialog = new DeviceDialog { Title = title, Message = msg, Buttons = new[] { yes }, Target = target, Callback = callback };
    }

    public static void ShowDialog(string title, string msg, string yes, string no, GameObject target, string callback)
    {
        OpenDialog = new DeviceDialog { Title = title, Message = msg, Buttons = new[] { yes, no }, Target = target, Callback = callback };
    }

    // button: "Yes"/"No" or a button's label; the callback gets "Yes" for the first button, "No" for the second.
    public static void AnswerDialog(string button)
    {
        DeviceDialog d = OpenDialog;
        if (d == null) throw new System.InvalidOperationException("no device dialog is open");
        OpenDialog = null;
        int i = System.Array.IndexOf(d.Buttons, button);
        string answer = i == 0 ? "Yes" : i == 1 ? "No" : button;
        if (d.Target) d.Target.SendMessage(d.Callback, answer);
    }

    public static void LogEvent(string name) { Debug.Log("LogEvent " + name); }
    public static void LogEvent(string name, string key, string value) { Debug.Log("LogEvent " + name + " " + key + "=" + value); }

    public static bool NetworkConnected = true;   // the device's network, settable by the host
    public static bool IsConnectedNetwork() { return NetworkConnected; }
    public static void ShowWebBrowser(string url) { Debug.Log("ShowWebBrowser " + url); }
    public static void TerminatePuzzle() { TerminateRequested = true; Debug.Log("TerminatePuzzle"); }

    // The ad offer wall stand-in gives nothing: the callback is told 0 gold.
    public static void ShowFreeGold(GameObject target, string callback) { target.SendMessage(callback, "0"); }
    public static void InitFreeGold() { }
    public static void UpdateFreeGold() { }

    public static bool CanOpenKakaoLink() { return KakaoLinkAvailable; }
    public static void SendKakaoLink(string message) { Debug.Log("SendKakaoLink " + message); }
    public static string GetClieboardText() { return Clipboard; }

    public static string GetPhoneNumber() { return "01000000000"; }
    static string _pmid;
    public static string CreatePMID() { return _pmid ?? (_pmid = "PMID-" + SystemInfo.deviceUniqueIdentifier); }
    // The stand-in device is not rooted: nothing to report.
    public static void RunRootingPhoneCheck() { }
    public static string GetVersion() { return "1.0.0"; }
    public static string GetVersionOfElvitecType() { return "1.0.0"; }
    public static int GetNumericVersion() { return 100; }

    // The stand-in device shows no ad banner.
    public static void ShowAppMint() { }
    public static void HideAppMint() { }
    // No notices are published to the stand-in device.
    public static void ShowNotice() { }
    // The stand-in device receives no push messages.
    public static void SetPushNotification() { }
}
