/*
 * Helpers for Vector3. Vector3 is a struct passed by value, so each Set method changes a copy and
 * returns it, and the caller's vector stays as it was. The Vec2 methods drop one axis.
 */
using UnityEngine;

public static class Vector3Extensions
{
    public static Vector3 SetX(this Vector3 v, float x)
    {
        v.x = x;
        return v;
    }

    public static Vector3 SetY(this Vector3 v, float y)
    {
        v.y = y;
        return v;
    }

    public static Vector3 SetZ(this Vector3 v, float z)
    {
        v.z = z;
        return v;
    }

    public static Vector3 Add(this Vector3 v, float x, float y, float z)
    {
        return new Vector3(v.x + x, v.y + y, v.z + z);
    }

    public static Vector2 Vec2XY(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }

    public static Vector2 Vec2XZ(this Vector3 v)
    {
        return new Vector2(v.x, v.z);
    }
}
