/*
 * Extends CharacterMovement by tilting the optional LeftLeg and RightLeg children around local X
 * each frame. The tilt is the inherited surfaceAngle, applied in opposite directions and signed by
 * the inherited direction.
 */
using UnityEngine;

public class TrackedMovement : CharacterMovement
{
    private Transform leftLeg;
    private Transform rightLeg;

    private Quaternion origLeftRotation;
    private Quaternion origRightRotation;

	// Use this for initialization
    private void Start()
    {
        leftLeg = FindChildRecursive(transform, "LeftLeg");
        rightLeg = FindChildRecursive(transform, "RightLeg");

        // Rest rotations are kept so each frame's tilt is applied over them instead of building
        // up.
        if (leftLeg != null)
            origLeftRotation = leftLeg.localRotation;
        if (rightLeg != null)
            origRightRotation = rightLeg.localRotation;
    }

	// Update is called once per frame
    private void Update()
    {
        if (leftLeg != null)
        {
			// With surfaceAngle 10 and direction -1, the left leg tilts +10 and the right leg -10.
			leftLeg.localRotation = origLeftRotation * Quaternion.Euler(-surfaceAngle * this.direction, 0, 0);
        }
		if (rightLeg != null)
        {
			rightLeg.localRotation = origRightRotation * Quaternion.Euler(surfaceAngle * this.direction, 0, 0);
        }
	}
}
