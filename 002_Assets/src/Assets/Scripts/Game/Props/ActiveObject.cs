/*
 * A prop that fades its renderer's material color toward OnColor or an off color when turned on or
 * off. SetColor records the start color and resets the fade, and Update advances the fade over
 * FadeTime.
 */
using UnityEngine;

public class ActiveObject : GameBaseBehaviour
{
    public Color OnColor = Color.green;
    public Color OffColor = Color.black;
    public float FadeTime = 0.5f;

    private bool isEnabled;
    private Color targetColor;
    private Color fadeFrom;
    private float fade = 1f;
    private Material material;

    public bool IsEnabled
    {
        get { return isEnabled; }
    }

    public void TurnOn(bool smooth = true)
    {
        isEnabled = true;
        SetColor(OnColor, smooth);
    }

    public void TurnOff()
    {
        TurnOff(OffColor, true);
    }

    public void TurnOff(Color color, bool smooth)
    {
        isEnabled = false;
        SetColor(color, smooth);
    }

    private Material Material
    {
        get
        {
            // Without a Renderer the material stays null, so colors are only recorded, but the
            // on/off flag still changes.
            if (material == null && GetComponent<Renderer>() != null)
                material = GetComponent<Renderer>().material;
            return material;
        }
    }

    private void SetColor(Color color, bool smooth)
    {
        targetColor = color;
        if (Material == null)
            return;
        fadeFrom = Material.color;
        // A fade value of 1 sets the color at once. For example, a FadeTime of 0.5 with 0.1 s
        // frames reaches the color in five updates.
        fade = smooth && FadeTime > 0f ? 0f : 1f;
        Material.color = Color.Lerp(fadeFrom, targetColor, fade);
    }

    private void Update()
    {
        if (fade >= 1f || Material == null)
            return;
        fade = Mathf.Min(1f, fade + Time.deltaTime / FadeTime);
        Material.color = Color.Lerp(fadeFrom, targetColor, fade);
    }
}
