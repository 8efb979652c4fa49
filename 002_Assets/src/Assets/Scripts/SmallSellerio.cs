/*
 * Helper bot that forwards follow requests, stop requests and sensor detections to its current
 * state. It starts in a new SmallSellerioWorking state, and Exit only logs.
 */
using UnityEngine;
/// <summary>
/// Tiny helper bot that can follow Sellerio on request.
/// </summary>
public class SmallSellerio : BaseMachine<SmallSellerioState>, ICanExit
{
	public float moveSpeed = 1;
	public void Follow(Sellerio sellerio)
	{
		CurrentState.RequestFollow(sellerio);
	}
	public void StopFollow()
	{
		CurrentState.CancelFollow();
	}
	protected override void Detected(Sensor sensor, GameObject other)
	{
		CurrentState.ObjectDetected(sensor, other);
	}

	#region Unity Functions

	private void Start()
	{
		ChangeState(new SmallSellerioWorking(this));
	}

	#endregion

	#region ICanExit Members

	public void Exit(Exit exit)
	{
		Debug.Log("Exit");
	}

	#endregion
}
