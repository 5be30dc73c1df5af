using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    // The menu scenes reached from the main menu (G2-G5, G7-G12).
    static readonly Dictionary<string, Action> MenuScenes = new Dictionary<string, Action>
    {
    };
}
