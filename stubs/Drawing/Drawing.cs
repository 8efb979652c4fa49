// Stand-in for the Drawing helper (not available) that Gestures uses to draw debug swipe lines in OnGUI: draws nothing.
using UnityEngine;

public static class Drawing
{
    public static void DrawLine(Vector2 pointA, Vector2 pointB, Color color, float width)
    {
    }
}
