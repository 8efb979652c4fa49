/*
 * Rotates one bridge segment's tile, tile holder and gears to a smoothed angle for a given moment
 * in a transition. It also toggles the segment's DynamicPathFinderObject so pathfinding is active
 * only when the segment is fully raised. Bridge calls UpdateRotation each frame with the shared
 * timer and this piece's start offset.
 */
using UnityEngine;

[DontStore]
public class BridgePiece : GameBaseBehaviour
{
    /// <summary>
    /// Names are tried in order and the first one found under the piece is used, so one component
    /// serves several tile variants.
    /// </summary>
    private string[] BridgeTileNames = { "BridgeTile", "FloorBridgeTile", "HeavyBridgeTile" };
    private string[] BridgeGearsNames = { "BridgeGears", "FloorBridgeGears", "HeavyBridgeGears"};
    private string[] BridgeTileHolderNames = { "BridgeTileHolder", "FloorBridgeTileHolder", "HeavyBridgeTileHolder" };

    private Transform tileMeshTransform;
    private Transform tileHolderMeshTransform;
    private Transform gearsMeshTransform;

    private DynamicPathFinderObject pathFinderObject;

    protected Transform FindBridgePart(Transform parent, string[] names)
    {
        Transform bridgePart = null;
        foreach (string name in names)
        {
            bridgePart = FindChildRecursive(parent, name);
            if (bridgePart != null)
                break;
        }
        return bridgePart;
    }

    protected override void Awake()
    {
        base.Awake();

        tileMeshTransform = FindBridgePart(CachedTransform, BridgeTileNames);
        gearsMeshTransform = FindBridgePart(CachedTransform, BridgeGearsNames);
        tileHolderMeshTransform = FindBridgePart(CachedTransform, BridgeTileHolderNames);
        pathFinderObject = GetComponent<DynamicPathFinderObject>();

        if (this.IsBeingDeserialized())
        {
            // deserialization will do the initialization.
            return;
        }

        // A fresh piece starts with pathfinding off; a loaded piece keeps its saved setting.
        if (pathFinderObject != null)
        {
            pathFinderObject.IsActive = false;
        }
    }

    public void UpdateRotation(float time, float startTime, float totalTime, bool downToUp)
    {
        // calculate percentage of transition complete (0, 1)
        float percent = (time - startTime) / totalTime;

        // calculate angle of piece on the local Y axis
        float angle;
        if (downToUp)
        {
            angle = Mathf.SmoothStep(0f, -90f, percent);
        }
        else
        {
            angle = Mathf.SmoothStep(-90f, 0f, percent);
        }
        
        // Stays zero when there is no tile, so a holder is then set to no rotation.
        Vector3 rot = new Vector3(0f, 0f, 0f);

        if (tileMeshTransform)
        {
            // rotate the local axis
            rot = tileMeshTransform.localEulerAngles;
            rot.x = angle;
            tileMeshTransform.localEulerAngles = rot;
        }

        //No animation required for the corners part of the floor bridge since it only "acts as shielding" for the control center's beams
        if (tileHolderMeshTransform)
        {
            // The holder copies the tile's full local rotation, so both turn together.
            tileHolderMeshTransform.localEulerAngles = rot;
        }

        //Only the main bridge tiles have to have the gears animations 
        if (gearsMeshTransform)
        {
            rot = gearsMeshTransform.localEulerAngles;
            // The gears turn the opposite way to the tile.
            rot.x = -angle;
            gearsMeshTransform.localEulerAngles = rot;
        }

       
        if (pathFinderObject != null)
        {
            // The segment becomes walkable only once raising completes. Lowering turns it off on
            // the first frame past its start offset.
            if (downToUp && percent >= 1f)
            {
                pathFinderObject.IsActive = true;
            }
            else if (!downToUp && percent > 0f)
            {
                pathFinderObject.IsActive = false;
            }
        }
    }
}
