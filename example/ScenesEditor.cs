using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    // The stage editor (E1-E13).
    static readonly Dictionary<string, Action> EditorScenes = new Dictionary<string, Action>
    {
        { "PuzzleLogin", () => AddScript<PuzzleLogin>(MainCamera(), m => m.SkinCustom = Skin()) },
        { "PuzzleManager", () => Puzzle<PuzzleManager>() },
        { "PuzzleManagerForDeveloper", () => { var box = new GameObject("CameraBox"); var cam = MainCamera(); cam.transform.parent = box.transform; AddScript<PuzzleManagerForDeveloper>(cam, null); } },
    };
}
