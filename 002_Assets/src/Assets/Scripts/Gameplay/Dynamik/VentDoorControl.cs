/*
 * Forwards its own trigger to each door in Doors with trigger state 0. Open acts only on doors
 * resting closed, Close only on doors resting open, and Toggle on every door, and the call always
 * reports success. Each door then decides through its own rules whether it can swing.
 */
using UnityEngine;

public class VentDoorControl : Triggerable
{
    public enum DoorState
    {
        Open,
        Close,
        Toggle
    }

    public DoorState Action;

    public VentDoor[] Doors;

    protected override bool DoTrigger(int triggerState, GameObject sender)
    {
        foreach (VentDoor door in Doors)
        {
            switch (Action)
            {
                case DoorState.Open:
                    if (door.IsClosed)
                    {
                        door.Trigger(0, null);
                    }
                    break;
                case DoorState.Close:
                    if (door.IsOpen)
                    {
                        door.Trigger(0, null);
                    }
                    break;
                case DoorState.Toggle:
                    door.Trigger(0, null);
                    break;
            }
        }

        return true;
    }
}
