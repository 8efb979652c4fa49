/*
 * Blinks a renderer's material between BlinkColor and its own color while IsEnabled is true, and
 * restores that color when it is turned off.
 */
using UnityEngine;

public class ColorBlinking : GameBaseBehaviour
{
    public Renderer Target;
    public Color BlinkColor = Color.red;
    /// <summary> Blinks per second. </summary>
    public float Frequency = 2f;

    private bool isEnabled;
    private Color originalColor;

    public bool IsEnabled
    {
        get { return isEnabled; }
        set
        {
            if (isEnabled == value)
                return;
            isEnabled = value;
            if (Target == null)
                return;
            if (value)
                originalColor = Target.material.color;
            else
                Target.material.color = originalColor;
        }
    }

    private void Update()
    {
        if (isEnabled && Target != null)
            Target.material.color = Mathf.Repeat(Time.time * Frequency, 1f) < 0.5f ? BlinkColor : originalColor;
    }
}
