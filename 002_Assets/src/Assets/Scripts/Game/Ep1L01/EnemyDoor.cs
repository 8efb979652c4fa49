/*
 * Opens a two-leaf door by easing each leaf's local Y rotation from the inherited open progress;
 * it reuses the BlastDoor base for state and puts the right leaf in the base's door slot.
 */
using UnityEngine;

public class EnemyDoor : BlastDoor
{
    protected Transform leftDoor;

    protected override void Awake()
    {
        base.Awake();

        // Runs after base.Awake, so the inherited door reference is overwritten with the right
        // leaf, and the left leaf is kept separately.
        door = FindChildRecursive(CachedTransform, "RightDoor");
        leftDoor = FindChildRecursive(CachedTransform, "LeftDoor");
    }

    protected override void UpdateOpening()
    {
        // SmoothStep clamps openState to 0..1 and eases it; at openState 0.5 the right leaf is at
        // 45 degrees and the left at -87.5.
        float ry = Mathf.SmoothStep(0f, 90f, openState);
        float ly = Mathf.SmoothStep(0f, -175f, openState);
        door.localRotation = Quaternion.Euler(0f, ry, 0f);
        // The scale is reset to unit every update, so any scaling the base class applies to the
        // leaves is discarded.
        door.localScale = new Vector3(1f, 1f, 1f);

        leftDoor.localRotation = Quaternion.Euler(0f, ly, 0f);
        leftDoor.localScale = new Vector3(1f, 1f, 1f);
    }
}
