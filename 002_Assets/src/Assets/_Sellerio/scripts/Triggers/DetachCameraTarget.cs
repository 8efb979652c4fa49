/*
 * Stops the active camera following its target by pinning it to the target's current position.
 */
using UnityEngine;

public class DetachCameraTarget : Triggerable
{
    protected override bool DoTrigger(int triggerState, GameObject sender)
    {
        var cam = Singleton<GameManager>.Instance.ActiveCamera;

        if(cam.Target != null)
            cam.SetTarget(cam.Target.transform.position);

        return true;
    }
}
