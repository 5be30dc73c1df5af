using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    // The puzzle player (G6, E10): the camera box with the main camera carrying PuzzlePlayer and its audio
    // source, and the completion meter's own audio source (the scene's sound clips are not shipped).
    static readonly Dictionary<string, Action> PlayerScenes = new Dictionary<string, Action>
    {
        { "PuzzlePlayer", () => {
            if (!Application.isEditor && PuzzlePlayer.SI == null) PlayAsSelectCard(StageInfo.StageInfos[1][0]);
            Puzzle<PuzzlePlayer>(m => m.CompletedRatioAudioSource = m.gameObject.AddComponent<AudioSource>()); } },
    };

    // The game started at the player (no stage chosen): what SelectCardMenu's Play sets up for the Lobby's first
    // stage without cards, after the menus' way there (the scene history that the clear board's exit pops).
    static void PlayAsSelectCard(StageInfo si)
    {
        foreach (string menu in new[] { "MainMenu", "SelectFloorMenu", "SelectStageMenu" }) BaseMenu.PushSceneHistory(menu);
        PuzzlePlayer.SI = si;
        PuzzlePlayer.Stage = new PuzzleStage();
        PuzzlePlayer.JsonOfScrolls = string.Empty;
        PuzzlePlayer.DoSendDebugRecord = false;
        Hashtable ht;
        PuzzlePlayer.Stage.LoadFromFileBySerialNo(si.SerialNo, out ht);
        PuzzlePlayer.HashtableOfObjects = ht;
        PuzzlePlayer.EasyCardLevel = 0;
        PuzzlePlayer.QuickCard = false;
        PuzzlePlayer.ReturnLevel = "SelectStageMenu";
    }
}
