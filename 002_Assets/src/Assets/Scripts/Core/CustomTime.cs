using UnityEngine;

public static class CustomTime
{
    /// <summary> Longest step allowed, as a frame after a stall must not jump the GUI forward. </summary>
    private const float MaxDeltaTime = 1f / 3f;

    /// <summary> Real seconds since the previous frame. </summary>
    public static float guiDeltaTime
    {
        get { return Mathf.Min(Time.unscaledDeltaTime, MaxDeltaTime); }
    }
}
