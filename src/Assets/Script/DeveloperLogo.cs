/*
 * Splash screen: shows a centered logo for 2.5 seconds, then loads the main menu. Awake skips the
 * base user loading and ranking fetch, and the empty Update ignores Escape.
 */
using System.Collections;
using UnityEngine;

public class DeveloperLogo : BaseMenu
{
    Texture _texture;

    protected override void Awake()
    {
        _texture = LoadTexture("DeveloperLogo");

        StartCoroutine(DelayExecute(2.5f));
    }
    
    private IEnumerator DelayExecute(float second)
    {
        yield return new WaitForSeconds(second);
        LoadScene("MainMenu");
    }

    protected override void Update()
    {
    }

    protected override void OnGUI()
    {
        GUI.DrawTexture(StratchRect.CenterByFixedScale(0.5f, 0.5f, _texture), _texture);
        base.OnGUI();
    }
}
