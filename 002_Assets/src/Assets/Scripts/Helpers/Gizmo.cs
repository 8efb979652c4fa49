/*
 * Draws a wire sphere of radius 0.25 in GizmoColor at this object's position.
 */
using UnityEngine;

public class Gizmo : MonoBehaviour
{
    public Color GizmoColor = Color.white;

    private void OnDrawGizmos()
    {
        Gizmos.color = GizmoColor;
        Gizmos.DrawWireSphere(transform.position, 0.25f);
    }
}
