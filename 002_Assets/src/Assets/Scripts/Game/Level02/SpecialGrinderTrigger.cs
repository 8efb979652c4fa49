using UnityEngine;

namespace Assets.Scripts.Game.Level02
{
	/// <summary>
	/// Triggering with state 1 sends 1 to every target. Any other state sends 0. If the state is 2
	/// or higher, Update also counts TimeOut seconds down and then sends 1 to the targets once.
	/// </summary>
	public class SpecialGrinderTrigger : Triggerable
	{
		public Triggerable[] Targets;

		[SerializeThis]
		private int _state;

		[SerializeThis]
		private float _time;

		public float TimeOut = 9f;

		protected override bool DoTrigger(int triggerState, GameObject sender)
		{
			_state = triggerState;
			if (triggerState == 1)
			{
				for (int i = 0; i < Targets.Length; i++)
				{
					Targets[i].Trigger(1);
				}
			}
			else
			{
				for (int j = 0; j < Targets.Length; j++)
				{
					Targets[j].Trigger(0);
					_time = TimeOut;
				}
			}
			return true;
		}

		protected void Update()
		{
			// With TimeOut 9 and a trigger state of 2, the targets get 0 at once and 1 about 9 s
			// later. After the timer drops below zero, this check stops the countdown, so the
			// trigger does not repeat.
			if (_state >= 2 && !(_time < 0.0))
			{
				_time -= Time.deltaTime;
				if (_time < 0.0)
				{
					for (int i = 0; i < Targets.Length; i++)
					{
						Targets[i].Trigger(1);
					}
				}
			}
		}
	}
}
