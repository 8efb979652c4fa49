/*
 * Chooses each frame which icon a taskable catcher shows, reading the catcher and its AI
 * controller found on the parent in Start: pursue, search, none, or a looping charge animation.
 */
using UnityEngine;

using AISystem;
using AISystem.States;
using AISystem.States.TaskableCatcherAI;



public class TaskableCatcherIcon : ActorIcon
{
	TaskableCatcher catcher = null;
	AIRuntimeController controller = null;

	[SerializeThis] float time = 0;
	[SerializeThis] bool restartCharging = true;

	// Use this for initialization
	void Start()
	{
		InitActorIcon();
		catcher = CachedTransform.parent.GetComponent<TaskableCatcher>();
		controller = CachedTransform.parent.GetComponent<AIRuntimeController>();
	}

	// Update is called once per frame
	void Update()
	{
		if (LevelSerializer.IsDeserializing)
			return;

		if (catcher == null)
		{
			Type = IconType.None;
			return;
		}

		State currentState = controller.CurrentState;

		if ((currentState is ChaseSellerio && catcher.Intruder != null) || currentState is TazeSellerio)
		{
			Type = IconType.Pursue;
		}
		else if (catcher.Alarmed || catcher.LightConeBlinking.IsEnabled || currentState is SellerioLost || (catcher.Intruder != null && !(catcher.Intruder.CurrentState is SellerioHide)))
		{
			Type = IconType.Search;
		}
		else if (currentState is EnterCharger || currentState is ExitCharger)
		{
			// Marks the next Charge state to restart its animation from the first frame.
			restartCharging = true;
			// hide charging icon when idle at charger
			if (currentState is ExitCharger && catcher.Intruder != null && !(catcher.Intruder.CurrentState is SellerioHide))
				Type = IconType.Search;
			else
				Type = IconType.None;

		}
		else if (currentState is Charge)
		{
			time += Time.deltaTime;

			if (restartCharging)
			{
				// Reset after the increment, so each charge session starts at frame zero.
				time = 0;
				restartCharging = false;
			}

			// Yields 0 to 3, changing every half second over a two-second loop; e.g. time 1.3
			// gives (int)2.6 = 2.
			int chargeFrame = (int)((2.0f * (time % 2.0f)));
			Type = IconType.Charge000 + chargeFrame;
		}
		else
		{
			Type = IconType.None;
		}
	}
}
