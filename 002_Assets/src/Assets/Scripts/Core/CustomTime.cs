using UnityEngine;

/// <summary> Time for the GUI, which keeps running while the game is paused (Time.timeScale 0). </summary>
public static class CustomTime
{
    /// <summary> Longest step allowed, as a frame after a stall must not jump the GUI forward. </summary>
    private const float MaxDeltaTime = 1f / 3f;

    private static int frame = -1;
    private static float lastTime;
    private static float deltaTime;

    /// <summary> Real seconds since the previous frame. </summary>
    public static float guiDeltaTime
    {
        get
        {
            if (Time.frameCount != frame)
            {
                float now = Time.realtimeSinceStartup;
                deltaTime = frame < 0 ? 0f : Mathf.Clamp(now - lastTime, 0f, MaxDeltaTime);
                frame = Time.frameCount;
                lastTime = now;
            }
            return deltaTime;
        }
    }
}
