using UnityEngine;

public static class Vector2Extensions
{
    public static Vector3 Vec3XY(this Vector2 v, float z = 0f)
    {
        return new Vector3(v.x, v.y, z);
    }

    public static Vector3 Vec3XZ(this Vector2 v)
    {
        return new Vector3(v.x, 0f, v.y);
    }

    /// <summary> Between screen coordinates (origin bottom left) and GUI coordinates (origin top left). </summary>
    public static Vector2 FlipY(this Vector2 v)
    {
        return new Vector2(v.x, Screen.height - v.y);
    }

    public static Vector2 NegateX(this Vector2 v)
    {
        return new Vector2(-v.x, v.y);
    }

    public static Vector2 NegateY(this Vector2 v)
    {
        return new Vector2(v.x, -v.y);
    }
}
