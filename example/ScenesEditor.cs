using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    // The stage editor (E1-E13).
    static readonly Dictionary<string, Action> EditorScenes = new Dictionary<string, Action>
    {
        { "PuzzleLogin", () => AddScript<PuzzleLogin>(MainCamera(), m => m.SkinCustom = Skin()) },
        // the background camera behind the main one paints the stage's background colour
        { "PuzzleManager", () => Puzzle<PuzzleManager>(m => { m.BackgroundCamera = new GameObject("BackgroundCamera"); m.BackgroundCamera.AddComponent<Camera>(); }) },
        // the developer's view: the camera box over a few parts to look at
        { "PuzzleManagerForDeveloper", () => {
            var box = new GameObject("CameraBox"); var cam = MainCamera(); cam.transform.parent = box.transform;
            AddScript<PuzzleManagerForDeveloper>(cam, null);
            ShowPart("Gear_NormalMedium_00_Brass", 0, 0); ShowPart("Pivot_3_Steel", 6, 0); ShowPart("Gear_NormalSmall_00_Steel", 0, 6); } },
    };

    static void ShowPart(string prefab, float x, float z)
    {
        var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/" + prefab, typeof(GameObject)));
        go.name = prefab;
        var part = go.GetComponent<Part>();
        part.Initialize();
        part.Position2D = new Vector2(x, z);
    }
}
