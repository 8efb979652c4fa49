/*
 * Applies one configured action to a list of blast doors whenever this triggerable fires. Open
 * passes 0 to Trigger only on doors that are Closed, Close only on doors that are Open, and Toggle
 * passes it to every door whatever its state.
 */
using UnityEngine;
public class BlastDoorControl : Triggerable {
    
    public enum DoorState
    {
        Open,
        Close,
        Toggle,
    }

    public DoorState Action;
    public BlastDoor[] Doors;

    protected override bool DoTrigger(int triggerState, GameObject sender)
    {  
        foreach(var door in Doors)
        {
            switch (Action)
            {
                case DoorState.Open:
                    if (door.IsClosed)
                        door.Trigger(0);
                    break;
                case DoorState.Close:
                    if (door.IsOpen)
                        door.Trigger(0);
                    break;
                case DoorState.Toggle:
                    door.Trigger(0);
                    break;
            }
        }

        return true;
    }
}
