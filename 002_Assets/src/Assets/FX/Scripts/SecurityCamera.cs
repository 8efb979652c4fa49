/*
 * Sweeps a holder child back and forth between its starting local rotation and a second one turned
 * about local Z, pausing between sweeps, and raises alarm events while its Sensors see a Sellerio.
 * Awake caches the parts and subscribes to the Sensors events, and Start captures both rotations.
 * Update drives one timer shared by every state: FirstLooking waits FirstLookTime, Looking waits
 * LookTime, and Rotating slerps over RotationTime and then reverses the direction. While alerted,
 * the looking states hold the camera still, but the timer keeps running.
 */
using UnityEngine;

public class SecurityCamera : GameBaseBehaviour
{
	protected enum SecurityCameraState
	{
		FirstLooking,
		Looking,
		Rotating
	}

	public float FirstLookTime = 2f;
	public float LookTime = 8f;
	public float RotationTime = 2f;

	protected Transform holder;

	protected AnimatedIllumiShader shader;

	protected Sensors sensors;

	protected bool alerted;
	protected SecurityCameraState state;
	private float time;

	private bool rotateLeft = true;

	protected Quaternion origRotation;
	protected Quaternion otherRotation;
	

	protected override void Awake()
	{
		base.Awake();
		
		this.holder = this.FindChildRecursive("Holder");

		this.shader = this.GetComponentInChildren<AnimatedIllumiShader>();
		
		this.sensors = this.GetComponent<Sensors>();
		this.sensors.Detected += this.sensors_Detected;
		this.sensors.Undetected += this.sensors_Undetected;

		this.state = SecurityCameraState.FirstLooking;
	}

	public void Start()
	{
		this.origRotation = this.holder.localRotation;
		// The second end of the sweep is origRotation followed by a -132.82 degree turn about the
		// holder's local Z axis.
		this.otherRotation = this.origRotation * Quaternion.Euler(0f, 0f, -132.82f);
	}

	private void sensors_Detected(Sensor sensor, GameObject other)
	{
		Sellerio sellerio = other.GetComponent<Sellerio>();
		if (sellerio != null)
		{
			this.alerted = true;
			this.shader.IsAlerted = true;
			EventManager.FireEvent(new IntruderFoundAlarmEvent(this, sellerio.CachedTransform.position));
		}
	}

	private void sensors_Undetected(Sensor sensor, GameObject other)
	{
		Sellerio sellerio = other.GetComponent<Sellerio>();
		if (sellerio != null)
		{
			this.alerted = false;
			this.shader.IsAlerted = false;
			EventManager.FireEvent(new IntruderLostAlarmEvent(this, sellerio.CachedTransform.position));
		}		
	}

	public void Update()
	{
		this.time += Time.deltaTime;
		switch (this.state)
		{

			case SecurityCameraState.FirstLooking:
			case SecurityCameraState.Looking:
				// The timer above still runs while alerted, so if it is already past the look time
				// when the alert ends, rotation starts on the next frame.
				if (this.alerted) return;

				float lookTime = this.LookTime;
				if (this.state == SecurityCameraState.FirstLooking)
				{
					lookTime = this.FirstLookTime;
				}
				if (this.time >= lookTime)
				{
					this.time = 0f;
					this.state = SecurityCameraState.Rotating;
				}
				break;

			case SecurityCameraState.Rotating:
				if (this.rotateLeft)
				{
					// time / RotationTime goes from 0 to 1 over the sweep, and Slerp clamps t, so
					// a last frame that overshoots lands exactly on the target. For example, with
					// RotationTime 2 and time 1 the holder is halfway.
					this.holder.localRotation = Quaternion.Slerp(this.origRotation, this.otherRotation, this.time / this.RotationTime);
				}
				else
				{
					this.holder.localRotation = Quaternion.Slerp(this.otherRotation, this.origRotation, this.time / this.RotationTime);
				}

				if (this.time >= this.RotationTime)
				{
					this.time = 0f;
					// Flip the direction so the next sweep returns the way it came.
					this.rotateLeft = !rotateLeft;
					this.state = SecurityCameraState.Looking;
				}
				break;
		}

	}
}
