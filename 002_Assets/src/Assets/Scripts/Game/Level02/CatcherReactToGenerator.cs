/*
 * Waits for the power generator to be disabled, then unregisters the listener so it reacts only
 * once, turns on patrolling and sends the Catcher on this object toward its next waypoint.
 */
using UnityEngine;

public class CatcherReactToGenerator : GameBaseBehaviour
{
	public PowerGenerator Generator;

	private Catcher Catcher;

	protected override void Awake()
	{
		base.Awake();
		// The Catcher must sit on the same GameObject, because GeneratorDisabled uses it without a
		// null check.
		Catcher = GetComponent<Catcher>();
	}

	private void Start()
	{
		EventManager.Register<PowerGeneratorDisabled>(GeneratorDisabled);
	}

	private void OnDestroy()
	{
		EventManager.Unregister<PowerGeneratorDisabled>(GeneratorDisabled);
	}

	private void GeneratorDisabled(PowerGeneratorDisabled data)
	{
		EventManager.Unregister<PowerGeneratorDisabled>(GeneratorDisabled);
		Catcher.Patrol = true;
		Catcher.ChangeState(Catcher.GetState<CatcherMoveToNextWP>());
	}
}
