/// <summary>
/// On a LiftMovingEvent from ExitLift, clears every control flag of the active Sellerio, and
/// unregisters when destroyed.
/// </summary>
public class TutorialLogic : GameBaseBehaviour
{
	public Lift ExitLift;

	private void Start()
	{
		EventManager.Register<LiftMovingEvent>(LiftMoving);
	}

	private void OnDestroy()
	{
		EventManager.Unregister<LiftMovingEvent>(LiftMoving);
	}

	private void LiftMoving(LiftMovingEvent evt)
	{
		if (evt.Sender == ExitLift)
		{
			Singleton<GameManager>.Instance.ActiveSellerio.Controllable = Sellerio.ControlFlags.None;
		}
	}
}
