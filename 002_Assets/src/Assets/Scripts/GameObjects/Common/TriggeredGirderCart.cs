/*
 * Slides a cart in a straight line from the position it had at Start to TargetPosition over
 * MoveTime seconds once triggered, turning its wheels Wheel0 to Wheel3 on the way. It stays
 * disabled until DoTrigger resets the clock and enables it; Update then lerps by elapsed time,
 * snaps to the target when time runs out and disables itself again.
 */
using UnityEngine;

public class TriggeredGirderCart : Triggerable
{
    private const float RotationSpeed = 40f;

    public Vector3 TargetPosition;
    public float MoveTime;

    [SerializeThis]
    protected Vector3 startPosition;
    [SerializeThis]
    protected float time;

    [SerializeThis]
    protected bool componentEnabled = true;

    private Transform[] wheels = null;
    private float rotateSpeed;
    private int rotateDirection;

    /// <summary>
    /// Keeps the serialized flag and Behaviour.enabled in step, so OnDeserialized can restore
    /// whether Update runs.
    /// </summary>
    protected bool ComponentEnabled
    {
        get
        {
            return componentEnabled;
        }
        set
        {
            componentEnabled = value;
            enabled = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        wheels = new Transform[4];
        for (int i = 0; i < 4; ++i)
        {
            wheels[i] = FindChildRecursive("Wheel" + i);
        }

        Vector3 start = CachedTransform.position;
        Vector3 delta = (TargetPosition - start).normalized;
        if (Vector3.Dot(delta, CachedTransform.forward) > 0)
        {
            rotateDirection = 1;
        }
        else
        {
            rotateDirection = -1;
        }

        // Wheel spin in degrees per second scales with travel speed: 10 units over 5 seconds gives
        // 2 units per second, times 40 makes 80.
        rotateSpeed = ((TargetPosition - start).magnitude / MoveTime) * RotationSpeed;
    }

    private void Start()
    {
        if (this.IsBeingDeserialized())
        {
            return;
        }

        startPosition = CachedTransform.position;

        ComponentEnabled = false;
    }

    private void OnDeserialized()
    {
        enabled = componentEnabled;
    }

    private void Update()
    {
        if (LevelSerializer.IsDeserializing)
        {
            return;
        }

        time += Time.deltaTime;
        if (time >= MoveTime)
        {
            CachedTransform.position = TargetPosition;
            ComponentEnabled = false;
        }
        else
        {
            CachedTransform.position = Vector3.Lerp(startPosition, TargetPosition, time / MoveTime);
            for (int i = 0; i < 4; ++i)
            {
                if (wheels[i] == null)
                {
                    continue;
                }

                // Even-indexed wheels turn one way and odd ones the other, and rotateDirection
                // flips them all when the target lies behind the cart's forward axis.
                int dir = ((i % 2) == 0) ? 1 : -1;
                wheels[i].Rotate(0f, 0f, Time.deltaTime * rotateSpeed * dir * rotateDirection, Space.Self);
            }
        }
    }

    protected override bool DoTrigger(int triggerState, GameObject sender)
    {
        // The clock restarts but startPosition is kept from Start, so a later trigger replays the
        // move from that position.
        time = 0f;
        ComponentEnabled = true;

        return true;
    }
}
