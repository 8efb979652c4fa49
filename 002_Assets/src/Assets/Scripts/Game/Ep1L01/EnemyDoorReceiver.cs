/*
 * Raises the DoorOpened and DoorClosed events, with itself as sender and empty arguments, whenever
 * its two parameterless private methods are invoked.
 */
using System;
using UnityEngine;

public class EnemyDoorReceiver : MonoBehaviour
{
    private void AnimDoorOpened()
    {
        // The null check skips the call when nothing has subscribed.
        if(DoorOpened != null)
            DoorOpened(this, EventArgs.Empty);
    }

    private void AnimDoorClosed()
    {
        if(DoorClosed != null)
            DoorClosed(this, EventArgs.Empty);
    }

    public event EventHandler DoorOpened;
    public event EventHandler DoorClosed;
}
