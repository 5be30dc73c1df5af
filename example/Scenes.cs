// The example host's scene table: which script sits on which object in each scene, and the public
// fields the Unity inspector would set there. What the Unity player reads from the .unity files.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    // made on first use: the parts' tables are initialised in no set order across the partial files
    static Dictionary<string, Action> _table;
    static Dictionary<string, Action> Table { get { return _table ?? (_table = Join(StartScenes, MenuScenes, PlayerScenes, EditorScenes)); } }

    static Dictionary<string, Action> Join(params Dictionary<string, Action>[] parts)
    {
        var all = new Dictionary<string, Action>();
        foreach (var part in parts)
            foreach (var scene in part) all.Add(scene.Key, scene.Value);
        return all;
    }

    // The game's first scenes (G1).
    static readonly Dictionary<string, Action> StartScenes = new Dictionary<string, Action>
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
    internal static T Menu<T>(Action<T> set = null, GameObject camera = null) where T : BaseMenu
    {
        var background = new GameObject("Background");
        background.AddComponent<GUITexture>();
        return AddScript<T>(camera ?? MainCamera(), m => { m.Background = background; if (set != null) set(m); });
    }

    internal static GameObject MainCamera()
    {
        var go = new GameObject("Main Camera");
        go.AddComponent<Camera>();
        go.AddComponent<AudioSource>();
        return go;
    }

    // Fields are set before Awake runs, as the inspector's values are.
    internal static T AddScript<T>(GameObject go, Action<T> set) where T : MonoBehaviour
    {
        go.SetActive(false);
        var script = go.AddComponent<T>();
        if (set != null) set(script);
        go.SetActive(true);
        return script;
    }

    // The scene's GUISkin, with the custom styles the editor indexes (customStyles[0..7]).
    internal static GUISkin Skin()
    {
        var skin = new GUISkin();
        skin.customStyles = new GUIStyle[8];
        for (int i = 0; i < skin.customStyles.Length; i++) skin.customStyles[i] = new GUIStyle();
        return skin;
    }

    // The puzzle scenes (player and editor): the camera box carrying the main camera with the
    // scene's script, the audio listener, the main and reflected lights and the background plate.
    internal static T Puzzle<T>(Action<T> set = null) where T : PuzzleBase
    {
        var cameraBox = new GameObject("CameraBox");
        var camera = MainCamera();
        camera.transform.parent = cameraBox.transform;
        var listener = new GameObject("AudioListener");
        var main = new GameObject("MainLight");
        main.AddComponent<Light>();
        var reflected = new GameObject("ReflectedLight");
        reflected.AddComponent<Light>();
        return Menu<T>(m => { m.SkinCustom = Skin(); m.AudioListenerObject = listener; m.MainLightObject = main; m.ReflectedLightObject = reflected;
            m.AlertAudioSource = camera.GetComponent<AudioSource>(); if (set != null) set(m); }, camera);
    }
}
