using UnityEngine;

namespace Scripts.Game.Level04
{
	/// <summary>
	/// Switches the catchers' task group: state 0 selects group 1 and state 1 selects group 0. Any
	/// other state is refused.
	/// </summary>
	public class TopCatchersController : Triggerable
	{
		[SerializeField]
		private CatcherTasksManager tasksManager;

		protected override bool DoTrigger(int triggerState, GameObject sender)
		{
			switch (triggerState)
			{
			case 0:
				tasksManager.SwitchTasksGroup(1);
				return true;
			case 1:
				tasksManager.SwitchTasksGroup(0);
				return true;
			default:
				return false;
			}
		}
	}
}
