using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    // The puzzle player (G6, E10).
    static readonly Dictionary<string, Action> PlayerScenes = new Dictionary<string, Action>
    {
        { "PuzzlePlayer", () => Puzzle<PuzzlePlayer>(m => m.CompletedRatioAudioSource = m.gameObject.AddComponent<AudioSource>()) },
    };
}
