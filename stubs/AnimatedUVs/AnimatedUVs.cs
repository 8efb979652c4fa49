// Stand-in for the AnimatedUVs script (not available): scrolls the texture offset of the renderer's material by
// uvAnimationRate per second, all the time (InfiniteAnimation) or for the length of a one-time animation.
using UnityEngine;

public class AnimatedUVs : MonoBehaviour
{
    public int materialIndex = 0;
    public string textureName = "_MainTex";
    public Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);
    public bool InfiniteAnimation = true;
    public Vector2 uvOffset = Vector2.zero;

    float oneTimeLeft;

    void LateUpdate()
    {
        float dt = Time.deltaTime;
        if (!InfiniteAnimation)
        {
            if (oneTimeLeft <= 0)
                return;
            dt = Mathf.Min(dt, oneTimeLeft);
            oneTimeLeft -= dt;
        }
        uvOffset += uvAnimationRate * dt;
        UpdateTextureOffset();
    }

    public void UpdateTextureOffset()
    {
        Renderer r = GetComponent<Renderer>();
        if (r != null && r.enabled)
            r.materials[materialIndex].SetTextureOffset(textureName, uvOffset);
    }

    /// <summary>Starts from <paramref name="startOffset"/> and scrolls for <paramref name="duration"/> seconds.</summary>
    public void StartOneTimeAnimation(Vector2 startOffset, float duration)
    {
        uvOffset = startOffset;
        oneTimeLeft = duration;
        UpdateTextureOffset();
    }
}
