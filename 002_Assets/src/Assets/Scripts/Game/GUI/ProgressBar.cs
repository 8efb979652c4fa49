/*
 * Immediate-mode GUI progress bar. Draw paints a black box over the full rect, then an orange box
 * whose width is the clamped progress fraction, then a centred loading quote that is swapped for a
 * random one at most every 1.5 seconds.
 */
using System;
using Assets.Scripts.GUI;
using UnityEngine;
using Pager = Assets.Scripts.GUI.Pager;

public class ProgressBar : GuiObject
{
    private readonly Texture2D _baseTexture;
    private readonly Texture2D _mainTexture;

    private double _progress;
    private Rect _progressRect;
    private DateTime _loadingTime;

    private string _loadingText = string.Empty;

    public ProgressBar(Rect rect)
        : base(rect)
    {
        _baseTexture = TextureFromColor(new Color(0,0,0));
        _mainTexture = TextureFromColor(new Color(0.94509804f, 0.42745098f, 0.15294118f));
        // A copy of rect, so x, y and height match the background; Draw only rewrites its width.
        _progressRect = new Rect(rect);
        _loadingTime = DateTime.Now;
        _loadingText = Pager.LoadingQuotes[UnityEngine.Random.Range(0, Pager.LoadingQuotes.Length)];
    }

    public void SetProgress(float progress)
    {
        // Clamped to 0..1, so 1.4 draws a full bar and -0.2 an empty one.
        _progress = Mathf.Clamp01(progress);
    }

    private Texture2D TextureFromColor(Color color)
    {
        Texture2D texture = new Texture2D(1, 1);
        texture.SetPixel(0, 0, color);
        texture.Apply();
        return texture;
    }

    override public void Draw()
    {
        // Draw background
        GUI.skin.box.normal.background = _baseTexture;
        // The background is set on the shared GUI.skin box style and stays changed for any later
        // GUI.Box calls.
        GUI.Box(rect, GUIContent.none);

        // Draw progress
        GUI.skin.box.normal.background = _mainTexture;
        // Example: a 400-pixel rect at progress 0.25 gives a 100-pixel fill.
        _progressRect.width = (float) (rect.width*_progress);
        GUI.Box(_progressRect, GUIContent.none);

        // Change information to be shown during the loading periods
        if(DateTime.Now - _loadingTime > TimeSpan.FromSeconds(1.5))
        {
            // Checked only when Draw runs, so quotes change after at least 1.5 seconds, not
            // exactly on it.
            _loadingText = Pager.LoadingQuotes[UnityEngine.Random.Range(0, Pager.LoadingQuotes.Length)];
            _loadingTime = DateTime.Now;
            Debug.Log(_loadingText);
        }

        // Draw text
        GUI.skin.label.normal.textColor = Color.white;
        GUI.skin.label.alignment = TextAnchor.MiddleCenter;
        GUI.skin.label.fontSize = 34;
        GUI.Label(rect, _loadingText);
    }
}
