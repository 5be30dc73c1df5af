using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    // The menu scenes reached from the main menu (G2-G5, G7-G12) and the story scenes (G11).
    static readonly Dictionary<string, Action> MenuScenes = new Dictionary<string, Action>
    {
        { "SelectFloorMenu", () => Menu<SelectFloorMenu>(m => m.SkinCustom = Skin()) },
        { "SelectStageMenu", () => Menu<SelectStageMenu2>(m => m.SkinCustom = Skin()) },
        { "SelectCardMenu", () => Menu<SelectCardMenu2>(m => m.SkinCustom = Skin()) },
        { "ShopMenu", () => Menu<ShopMenu2>(m => m.SkinCustom = Skin()) },
        { "RankingMenu", () => Menu<RankingMenu2>(m => m.SkinCustom = Skin()) },
        { "OptionsMenu", () => Menu<OptionsMenu>(m => m.SkinCustom = Skin()) },
        { "CreditsMenu", () => Menu<CreditsMenu2>(m => m.SkinCustom = Skin()) },
        { "LongSentence", () => Menu<LongSentence>(m => { m.SkinCustom = Skin(); m.SentenceNo = "PROLOGUE"; m.NextSceneName = "AnimationEvent"; }) },
        // The scene's animation clip calls the script's methods by name at its event times.
        { "AnimationEvent", () => Menu<AnimationEvent>(m => { m.SkinCustom = Skin(); m.NextSceneName = "MainMenu";
            m.gameObject.AddComponent<ClipEvents>().Events = new[] { "1:PlayConversation:STORY-0", "20:PlayConversation:STORY-1", "40:NextScene" }; }) },
    };
}

// An animation clip's events ("seconds:Method[:argument]"), sent to the object's scripts as Unity's Animation does.
public class ClipEvents : MonoBehaviour
{
    public string[] Events;
    float _time;
    int _next;

    void Update()
    {
        _time += Time.deltaTime;
        for (; _next < Events.Length; _next++)
        {
            string[] e = Events[_next].Split(new[] { ':' }, 3);
            if (_time < float.Parse(e[0], System.Globalization.CultureInfo.InvariantCulture)) break;
            gameObject.SendMessage(e[1], e.Length > 2 ? e[2] : null);
        }
    }
}
