using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    // The puzzle player (G6, E10): the camera box with the main camera carrying PuzzlePlayer and its audio
    // source, and the completion meter's own audio source (the scene's sound clips are not shipped).
    static readonly Dictionary<string, Action> PlayerScenes = new Dictionary<string, Action>
    {
        { "PuzzlePlayer", () => Puzzle<PuzzlePlayer>(m => m.CompletedRatioAudioSource = m.gameObject.AddComponent<AudioSource>()) },
    };
}
