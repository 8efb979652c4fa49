using UnityEngine;

public class EnemyDoor : BlastDoor
{
    protected Transform door2;

    protected override void Awake()
    {
        base.Awake();

        door = FindChildRecursive(CachedTransform, "RightDoor");
        door2 = FindChildRecursive(CachedTransform, "LeftDoor");
    }

    protected override void UpdateOpening()
    {
        float ry = Mathf.SmoothStep(0f, 90f, openState);
        float ly = Mathf.SmoothStep(0f, -175f, openState);
        door.localRotation = Quaternion.Euler(0f, ry, 0f);
        door.localScale = new Vector3(1f, 1f, 1f);

        door2.localRotation = Quaternion.Euler(0f, ly, 0f);
        door2.localScale = new Vector3(1f, 1f, 1f);
    }
}
