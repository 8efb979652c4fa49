/*
 * Draws a yellow wire box in the editor at the object's position offset by Center, with size Size;
 * the box is not rotated or scaled with the object.
 */
using UnityEngine;

public class BoundingBox : GameBaseBehaviour
{
    // Bounding box vars
    public Vector3 Center = new Vector3(0, 0, 0);
    public Vector3 Size = new Vector3(1, 1, 1);

    // Show the bounds in editor
    void OnDrawGizmos()
    {
        // The previous gizmo colour is restored so that later gizmo drawing keeps its own colour.
        Color oldColor = Gizmos.color;
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(this.transform.position + this.Center, this.Size);
        Gizmos.color = oldColor;
    }
}
