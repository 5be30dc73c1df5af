// The example host's scene table: which script sits on which object in each scene, and the public
// fields the Unity inspector would set there. What the Unity player reads from the .unity files.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
    static readonly Dictionary<string, Action> Table = new Dictionary<string, Action>
    {
        { "PublisherLogo", () => Menu<PublisherLogo>(m => { m.TypeOfStore = TypeOfMarket.GooglePlay; m.Currency = TypeOfCurrency.Won; m.UseKakaoTalk = true; m.AppType = "Full"; }) },
        { "DeveloperLogo", () => Menu<DeveloperLogo>() },
        { "MainMenu", () => Menu<MainMenu2>(m => m.SkinCustom = Skin()) },
    };

    public static bool Has(string name) { return Table.ContainsKey(name); }

    public static void Build(string name)
    {
        Action build;
        if (!Table.TryGetValue(name, out build))
            throw new ArgumentException("no scene named " + name);
        build();
    }

    // The menu scenes: a main camera with an audio source carrying the scene's script, and the
    // full-screen background plate (a GUITexture) that BaseMenu sizes and the menus paint.
    static T Menu<T>(Action<T> set = null) where T : BaseMenu
    {
        var background = new GameObject("Background");
        background.AddComponent<GUITexture>();
        return AddScript<T>(MainCamera(), m => { m.Background = background; if (set != null) set(m); });
    }

    static GameObject MainCamera()
    {
        var go = new GameObject("Main Camera");
        go.AddComponent<Camera>();
        go.AddComponent<AudioSource>();
        return go;
    }

    // Fields are set before Awake runs, as the inspector's values are.
    static T AddScript<T>(GameObject go, Action<T> set) where T : MonoBehaviour
    {
        go.SetActive(false);
        var script = go.AddComponent<T>();
        if (set != null) set(script);
        go.SetActive(true);
        return script;
    }

    static GUISkin Skin()
    {
        return new GUISkin();
    }
}
