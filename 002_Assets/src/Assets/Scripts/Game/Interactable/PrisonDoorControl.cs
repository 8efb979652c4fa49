/*
 * Passes one trigger on to every door in Doors. Open sends 1 to closed doors, Close sends 0 to
 * open doors, and Toggle sends 1 to closed doors and 0 to all others, including moving ones. It
 * always reports success.
 */
using UnityEngine;

public class PrisonDoorControl : Triggerable
{
	public enum DoorState
	{
		Open = 0,
		Close = 1,
		Toggle = 2
	}

	public DoorState Action;

	public PrisonDoor[] Doors;

	protected override bool DoTrigger(int triggerState, GameObject sender)
	{
		for (int i = 0; i < Doors.Length; i++)
		{
			PrisonDoor prisonDoor = Doors[i];
			switch (Action)
			{
			case DoorState.Open:
				if (prisonDoor.IsClosed)
				{
					prisonDoor.Trigger(1, null);
				}
				break;
			case DoorState.Close:
				if (prisonDoor.IsOpen)
				{
					prisonDoor.Trigger(0, null);
				}
				break;
			case DoorState.Toggle:
				prisonDoor.Trigger(prisonDoor.IsClosed ? 1 : 0, null);
				break;
			}
		}
		return true;
	}
}
