/*
 * Hides the character under a box by moving the box and the character in step with the animator.
 * During the box-in clip the box rises and tilts while the character slides 0.75 along z, then the
 * box lowers over it. During the box-out clip the sequence runs in reverse. Every frame sets
 * absolute offsets from the box and character positions stored at the start, so nothing
 * accumulates. Input is enabled only while Hidden, and SendInput starts unhiding; the action ends
 * when box-out nearly finishes or the animator is back in movement.
 */
using UnityEngine;

public class SellerioHideInBox : SellerioActionWithMove, ISellerioStateWithInput
{
	private enum SellerioHideInBoxState
	{
		Hiding,
		Hidden,
		Unhiding
	}

	[SerializeThis]
	private SellerioHideInBoxState hidingState;
	[SerializeThis]
	private HidingBox hidingBox;

	[SerializeThis]
	private Vector3 boxPos;
	[SerializeThis]
	private Vector3 sellerioPos;

	/// <summary>
	/// At the peak the box is 1.05 above its base and tilted 40 degrees, and the character is 0.75
	/// forward along z under it.
	/// </summary>
	private const float BoxUpPosition = 1.05f;
	private const float BoxUpRotation = 40;
	private const float SellerioMove = 0.75f;

	public SellerioHideInBox() : this(null) {}
	public SellerioHideInBox(Sellerio machine) : base(machine) {}

	public override void Start()
	{
		base.Start();
		hidingBox = (HidingBox)Machine.CurrentAction;
		boxPos = hidingBox.CachedTransform.position;
		Machine.StopSounds();

		InputEnabled = false;
	}

	protected override void StartAction()
	{
		Machine.AnimBox = true;
		hidingState = SellerioHideInBoxState.Hiding;
		// All later character offsets are measured from this position.
		sellerioPos = Machine.CachedTransform.position;
	}

	protected override void DoAction()
	{
		switch (hidingState)
		{
		case SellerioHideInBoxState.Hiding:
			AnimatorStateInfo animState = Machine.Animator.GetCurrentAnimatorStateInfo(0);
			float ratio = animState.normalizedTime;
			// Below ratio 0.32, or in any other animator state, all three values stay 0, so the
			// box rests at its base and the character stays at its start.
			float localPosY = 0, posZ = 0, rotX = 0;
			// Reaching box idle means the box-in clip is over: the character stays 0.75 forward
			// and input opens.
			if (animState.nameHash == Machine.AnimStateBoxIdle) {
				hidingState = SellerioHideInBoxState.Hidden;
				posZ = SellerioMove;
				InputEnabled = true;
			} else if (animState.nameHash == Machine.AnimStateBoxIn) {
				if (ratio >= 0.91f) {
					localPosY = 0;
					posZ = SellerioMove;
					rotX = 0;
				} else if (ratio >= 0.69f) {
					// ca 0.69-0.91 (abs)
					localPosY = Mathf.SmoothStep(BoxUpPosition, 0, (ratio - 0.69f) / 0.22f);
					// Example at ratio 0.80: t = (0.80 - 0.69) / 0.22 = 0.5, which gives a box
					// height of 0.525 and a tilt of 20 degrees.
					posZ = SellerioMove;
					rotX = Mathf.Lerp(BoxUpRotation, 0, (ratio - 0.69f) / 0.22f);
				} else if (ratio >= 0.56f) {
					// ca 0.56-0.69 (abs)
					localPosY = BoxUpPosition;
					posZ = SellerioMove;
					rotX = BoxUpRotation;
				} else if (ratio >= 0.32f) {
					// ca 0.32-0.56 (abs)
					localPosY = Mathf.SmoothStep(0, BoxUpPosition, (ratio - 0.32f) / 0.24f);
					posZ = Mathf.SmoothStep(0, SellerioMove, (ratio - 0.32f) / 0.24f);
					// The tilt completes in 0.12 of the clip, reaching its peak at 0.44, while
					// height and slide take 0.24. SmoothStep clamps t above 1.
					rotX = Mathf.SmoothStep(0, BoxUpRotation, (ratio - 0.32f) / 0.12f);
				}
			}
			hidingBox.CachedTransform.position = boxPos + new Vector3(0, localPosY, 0);
			hidingBox.CachedTransform.rotation = Quaternion.Euler(rotX, 0, 0);
			Machine.CachedTransform.position = sellerioPos + new Vector3(0, 0, posZ);
			break;
		case SellerioHideInBoxState.Hidden:
			break;
		case SellerioHideInBoxState.Unhiding:
			animState = Machine.Animator.GetCurrentAnimatorStateInfo(0);
			ratio = animState.normalizedTime;
			// By default the character stays forward and the box stays down until a branch below
			// changes them.
			localPosY = 0; posZ = SellerioMove; rotX = 0;
			if ((animState.nameHash == Machine.AnimStateBoxOut && animState.normalizedTime >= 0.99f) ||
			    animState.nameHash == Machine.AnimStateMovement) {
				StopAction();
				// The character returns to its start point on the frame the action stops.
				posZ = 0;
			} else if (animState.nameHash == Machine.AnimStateBoxOut) {
				// ca 0.72-1.0 (abs)
				if (ratio >= 0.70f) {
					localPosY = 0;
					posZ = 0;
				} else if (ratio >= 0.44f) {
					// ca 0.44 - 0.70 (abs)
					localPosY = Mathf.SmoothStep(BoxUpPosition, 0, (ratio - 0.44f) / 0.26f);
					posZ = Mathf.SmoothStep(SellerioMove, 0, (ratio - 0.44f) / 0.26f);
					// The tilt only starts coming down at 0.58 and reaches 0 at 0.70, when the
					// branch above takes over.
					if (ratio >= 0.58f) {
						rotX = Mathf.SmoothStep(BoxUpRotation, 0, (ratio - 0.58f) / 0.12f);
					} else {
						rotX = BoxUpRotation;
					}
				} else if (ratio >= 0.31f) {
					// ca 0.31-0.44 (abs)
					localPosY = BoxUpPosition;
					rotX = BoxUpRotation;
				} else if (ratio < 0.31f) {
					// ca 0.00-0.31 (abs)
					localPosY = Mathf.SmoothStep(0, BoxUpPosition, ratio / 0.31f);
					rotX = Mathf.SmoothStep(0, BoxUpRotation, ratio / 0.31f);
				}
			}
			hidingBox.CachedTransform.position = boxPos + new Vector3(0, localPosY, 0);
			hidingBox.CachedTransform.rotation = Quaternion.Euler(rotX, 0, 0);
			Machine.CachedTransform.position = sellerioPos + new Vector3(0, 0, posZ);
			break;
		}
	}

	protected override Vector3 ActionPosition {
		// The character stands one unit from the box along negative z.
		get { return Machine.CurrentAction.CachedTransform.position - Vector3.forward; }
	}

	#region ISellerioStateWithInput implementation
	public bool InputEnabled { get; private set; }

	public void SendInput()
	{
		// Input is ignored unless fully hidden. Clearing AnimBox and moving to Unhiding lets
		// DoAction follow the box-out clip.
		if (hidingState != SellerioHideInBoxState.Hidden)
			return;

		Machine.AnimBox = false;
		hidingState = SellerioHideInBoxState.Unhiding;
		InputEnabled = false;
	}
	#endregion
}
