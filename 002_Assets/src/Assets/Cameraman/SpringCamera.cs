using UnityEngine;

public class SpringCamera : GameBaseBehaviour
{
    private const float ReachDistance = 0.1f;
    private const float ReachAngle = 0.5f;
    private const float ShakeTime = 0.5f;

    [SerializeThis]
    public GameObject Target;
    public Vector3 Offset = new Vector3(0f, 1f, 0f);
    public float Stiffness = 16f;
    public float Distance = 10f;
    public float Yaw;
    public float Pitch = 10f;
    public float PanSpeed = 0.2f;
    public float MaxPan = 5f;

    /// <summary> Pinch zoom: the distance is divided by it (temporary targets keep their own distance). </summary>
    public float Zoom = 1f;

    [SerializeThis]
    private Vector3 targetPoint;

    private GameObject tempTarget;
    private Vector3 tempOffset;
    private float tempDistance, tempYaw, tempPitch, tempTime, tempElapsed;
    private bool tempActive, tempReached, returning;

    private Vector3 velocity, pan, shakeOffset;
    private Vector2 panVelocity;
    private float shakeAmount, shakeLeft;

    public GameObject TempTarget { get { return tempTarget; } }

    /// <summary> The point the camera looks at for the time of its temporary target, null without one. </summary>
    public Vector3? TmpLookArea { get { return tempActive ? LookPoint() : (Vector3?)null; } }

    /// <summary> How far the camera is from where it is heading. </summary>
    public float DistanceToTarget { get { return Vector3.Distance(CachedTransform.position - shakeOffset, DesiredPosition()); } }

    /// <summary> Degrees between the camera's rotation and the one it is heading for. </summary>
    public float RotationDifference { get { return Quaternion.Angle(CachedTransform.rotation, DesiredRotation()); } }

    public void SetTarget(GameObject target)
    {
        Target = target;
    }

    /// <summary> Looks at a fixed point (no Offset added) instead of a target object. </summary>
    public void SetTarget(Vector3 point)
    {
        Target = null;
        targetPoint = point;
    }

    public void SetDistance(float distance)
    {
        Distance = distance;
    }

    public void SetRotation(float yaw, float pitch)
    {
        Yaw = yaw;
        Pitch = pitch;
    }

    public void SetTempTarget(GameObject target, float time)
    {
        SetTempTarget(target, Vector3.zero, time);
    }

    /// <summary> Looks at target + offset for time seconds once there; a null target sends the camera back. </summary>
    public void SetTempTarget(GameObject target, Vector3 offset, float time)
    {
        if (target == null)
        {
            EndTempTarget();
            return;
        }

        if (!tempActive)
        {
            tempDistance = Distance;
            tempYaw = Yaw;
            tempPitch = Pitch;
        }
        tempTarget = target;
        tempOffset = offset;
        tempTime = time;
        tempElapsed = 0f;
        tempActive = true;
        tempReached = false;
        returning = false;
        EventManager.FireEvent(new CameraTmpTargetSetEvent(this));
        EventManager.FireEvent(new UpdateGuiVisibilityEvent(this));
    }

    public void SetTempDistance(float distance)
    {
        tempDistance = distance;
    }

    public void SetTempRotation(float yaw, float pitch)
    {
        tempYaw = yaw;
        tempPitch = pitch;
    }

    /// <summary> Puts the camera where it is heading at once. </summary>
    public void ResetPosition()
    {
        velocity = Vector3.zero;
        CachedTransform.position = DesiredPosition() + shakeOffset;
        CachedTransform.rotation = DesiredRotation();
    }

    /// <summary> Pan control: the velocity follows the control's deflection until ResetPan. </summary>
    public void AddPanVelocity(Vector2 delta)
    {
        panVelocity += delta;
    }

    public void ResetPan()
    {
        panVelocity = Vector2.zero;
        pan = Vector3.zero;
    }

    public void Shake(bool strong)
    {
        shakeAmount = strong ? 0.4f : 0.15f;
        shakeLeft = ShakeTime;
    }

    private void EndTempTarget()
    {
        if (!tempActive)
            return;

        tempActive = false;
        tempTarget = null;
        returning = true;
        EventManager.FireEvent(new UpdateGuiVisibilityEvent(this));
    }

    private Vector3 LookPoint()
    {
        if (tempActive)
            return tempTarget.transform.position + tempOffset;
        return (Target != null ? Target.transform.position + Offset : targetPoint) + pan;
    }

    private Quaternion DesiredRotation()
    {
        return tempActive ? Quaternion.Euler(tempPitch, tempYaw, 0f) : Quaternion.Euler(Pitch, Yaw, 0f);
    }

    private Vector3 DesiredPosition()
    {
        float distance = tempActive ? tempDistance : Distance / Zoom;
        return LookPoint() - DesiredRotation() * Vector3.forward * distance;
    }

    private void LateUpdate()
    {
        float dt = Time.deltaTime;
        if (tempActive && tempTarget == null)
            EndTempTarget();

        pan = Vector3.ClampMagnitude(pan + new Vector3(panVelocity.x, panVelocity.y, 0f) * PanSpeed * dt, MaxPan);

        // Critically damped spring, solved per step so that any frame time stays stable.
        float omega = Mathf.Sqrt(Stiffness);
        float x = omega * dt;
        float decay = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
        Vector3 desired = DesiredPosition();
        Vector3 change = CachedTransform.position - shakeOffset - desired;
        Vector3 step = (velocity + omega * change) * dt;
        velocity = (velocity - omega * step) * decay;
        Vector3 position = desired + (change + step) * decay;
        CachedTransform.rotation = Quaternion.Slerp(DesiredRotation(), CachedTransform.rotation, decay);

        shakeOffset = Vector3.zero;
        if (shakeLeft > 0f)
        {
            shakeLeft -= dt;
            float amount = shakeAmount * Mathf.Max(0f, shakeLeft) / ShakeTime;
            shakeOffset = new Vector3(Random.Range(-amount, amount), Random.Range(-amount, amount), 0f);
        }
        CachedTransform.position = position + shakeOffset;

        bool there = DistanceToTarget <= ReachDistance && RotationDifference <= ReachAngle;
        if (tempActive)
        {
            if (!tempReached)
            {
                if (there)
                {
                    tempReached = true;
                    EventManager.FireEvent(new CameraReachedTmpTargetEvent(this));
                }
            }
            else if ((tempElapsed += dt) >= tempTime)
            {
                GameObject elapsed = tempTarget;
                EventManager.FireEvent(new CameraTmpTargetTimeElapsedEvent(this));
                if (tempTarget == elapsed && tempElapsed >= tempTime)
                    EndTempTarget();
            }
        }
        else if (returning && there)
        {
            returning = false;
            EventManager.FireEvent(new CameraReturnedFromTmpTargetEvent(this));
        }
    }
}
