/*
 * Fades the material of every child renderer from its current color to a target color over a set
 * time. ChangeColor records the start colors, Update advances the clock, and Apply blends the
 * colors, then clears the start colors when done so that Update idles.
 */
using UnityEngine;

public class ColorChanger : GameBaseBehaviour
{
    private Material[] materials;
    private Color[] startColors;
    private Color targetColor;
    private float duration;
    private float elapsed;

    public void ChangeColor(Color color, float time)
    {
        // The materials are fetched only on the first call, so renderers added to the children
        // later are never faded.
        if (materials == null)
        {
            var renderers = GetComponentsInChildren<Renderer>();
            materials = new Material[renderers.Length];
            for (int i = 0; i < renderers.Length; i++)
                materials[i] = renderers[i].material;
        }

        startColors = new Color[materials.Length];
        for (int i = 0; i < materials.Length; i++)
            startColors[i] = materials[i].color;

        targetColor = color;
        duration = time;
        elapsed = 0f;
        Apply();
    }

    private void Update()
    {
        if (startColors == null)
            return;
        elapsed += Time.deltaTime;
        Apply();
    }

    private void Apply()
    {
        // A duration of zero or less finishes at once. For example, a duration of 2 at an elapsed
        // time of 0.5 gives t of 0.25.
        float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
        for (int i = 0; i < materials.Length; i++)
            materials[i].color = Color.Lerp(startColors[i], targetColor, t);
        if (t >= 1f)
            startColors = null;
    }
}
