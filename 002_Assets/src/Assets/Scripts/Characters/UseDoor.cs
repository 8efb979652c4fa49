/*
 * Path step that opens or closes the linked door, tells the path control which it did, and
 * finishes once the door reports IsOpen or IsClosed.
 */
using UnityEngine;

public class UseDoor : MovePathStep
{
    [SerializeField]
	GameObject door;
	IDoor _door;

	public enum UseDoorState
	{
        Open,
        Close,
	}
	[SerializeField]
    UseDoorState state;

	// Use this for initialization
	protected override void Awake ()
	{
        base.Awake();
        if(door != null)
        {
            // Resolves the door through its interface once; _door stays null when no door object
            // is assigned.
            _door = door.GetInterfaceComponent<IDoor>();
		}
	}
		
	public override void StartStep(ICanFollowPath obj, IMovePathControl control)
	{
        if(state == UseDoorState.Open)
        {
            _door.Open();
            control.DoorOpened(_door);
		}
		else
        {
            _door.Close();
            control.DoorClosed(_door);
        }
	}

	public override bool UpdateStep(ICanFollowPath obj, IMovePathControl control)
	{
        if(state == UseDoorState.Open)
        {
            if(_door.IsOpen)
            {
                return true;
            }
        }
        else if(state == UseDoorState.Close)
        {
            if(_door.IsClosed)
            {
                return true;
            }
        }

		// Returns false until the door reaches the requested state, so the step stays unfinished.
		return false;
	}
}
