/*
 * Builds a 2D outline in the XZ plane from child BoxCollider bounds, padded by offset, and uses it
 * to choose detour points around the obstacle. GetClosestAroundPoint asks the polygons for tangent
 * points seen from a position and returns the one nearest the target. It skips points the caller
 * is already standing on or just came from.
 */
using UnityEngine;
using Assets.Scripts.Geometry;

public class MovementObstacle : GameBaseBehaviour
{
    private Polygons polygons;

    [SerializeField]
    private bool debug;

    [SerializeField]
    private float offset = 0.25f;

    protected override void Awake()
    {
        base.Awake();
        // GetComponentsInChildren also returns this object's own colliders. The outline is built
        // once here, so later collider moves are not reflected.
        var colliders = GetComponentsInChildren<BoxCollider>();
        PreparePolygons(colliders);
    }

    private void PreparePolygons(BoxCollider[] colliders)
    {
        polygons = new Polygons();

        for (int i = 0; i < colliders.Length; i++)
        {
            AddColliderToPolygons(colliders[i]);
        }
    }
    
    private void AddColliderToPolygons(BoxCollider collider)
    {
        // World-space axis-aligned bounds, so a rotated box yields a larger rectangle. With offset
        // 0.25, x from 1 to 3 becomes 0.75 to 3.25.
        var bounds = collider.bounds;
        float minX = bounds.min.x - offset;
        float minZ = bounds.min.z - offset;
        float maxX = bounds.max.x + offset;
        float maxZ = bounds.max.z + offset;

        Vector2 p1 = new Vector2(minX, minZ);
        Vector2 p2 = new Vector2(maxX, minZ);
        Vector2 p3 = new Vector2(maxX, maxZ);
        Vector2 p4 = new Vector2(minX, maxZ);
        
        // Adds the rectangle's four edges in order around its corners.
        polygons.AddSegment(new Segment(p1, p2));
        polygons.AddSegment(new Segment(p2, p3));
        polygons.AddSegment(new Segment(p3, p4));
        polygons.AddSegment(new Segment(p4, p1));
    }

    public Vector3? GetClosestAroundPoint(Vector3 from, Vector3 target, Vector3? source)
    {
        var tangents = polygons.GetTangentPoints(from.Vec2XZ());

        if(tangents.Count ==0)
        {
            // null tells the caller that no detour point exists from here.
            return null;
        }

        Vector3? closest = null;
        float dist = float.PositiveInfinity;
		for (int i = 0; i < tangents.Count; i++) {
			// The threshold is a squared distance: 0.1 corresponds to about 0.32 units.
			if ((from.Vec2XZ () - tangents [i]).SqrMagnitude () < 0.1f) {
                continue;
            }

			if (source.HasValue && ((source.Value.Vec2XZ () - tangents [i]).SqrMagnitude () < 0.1f)) {
                continue;
            }

            float newDist = (target.Vec2XZ() - tangents[i]).SqrMagnitude();
			if (newDist < dist) {
				// Lifts the 2D point back to 3D at the caller's height.
				closest = tangents [i].Vec3XZ ().SetY(from.y);
                dist = newDist;
            }
        }

        // Still null if every tangent point was filtered out.
        return closest;
    }
}
