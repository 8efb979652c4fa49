/*
 * Pulses the color of this object's renderer material every frame. The base color is AlertedColor
 * while IsAlerted is set and NormalColor otherwise, and its brightness swings between MinIntensity
 * and full.
 */
using UnityEngine;

public class AnimatedIllumiShader : GameBaseBehaviour
{
    public Color NormalColor = Color.white;
    public Color AlertedColor = Color.red;
    /// <summary> Pulses per second. </summary>
    public float Speed = 1f;
    public float MinIntensity = 0.5f;

    private Material material;

    public bool IsAlerted { get; set; }

    private void Update()
    {
        if (material == null)
        {
            // Without a Renderer the frame is skipped, and the lookup is tried again next frame.
            if (GetComponent<Renderer>() == null)
                return;
            material = GetComponent<Renderer>().material;
        }

        Color color = IsAlerted ? AlertedColor : NormalColor;
        // With Speed 1, PingPong(Time.time * 2, 1) rises from 0 to 1 in half a second and falls
        // back in the next half, giving one pulse per second.
        float intensity = Mathf.Lerp(MinIntensity, 1f, Mathf.PingPong(Time.time * Speed * 2f, 1f));
        // Only the RGB channels are scaled, so alpha stays at the chosen color's value.
        material.color = new Color(color.r * intensity, color.g * intensity, color.b * intensity, color.a);
    }
}
