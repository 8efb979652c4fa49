/*
 * Runs a repeating piston cycle: wait in Ready, ease out along crushDirection over crushTime, wait
 * in Crushed, then move back linearly over restoreTime. The two waits take turns reading entries
 * of crushRestoreIntervals in a cycle. The ragdoll trigger is enabled only while the piston moves
 * out, and time, state, interval index and rest position are all saved with the level.
 */
using UnityEngine;

public class Crusher : GameBaseBehaviour
{
    [UnityEngine.SerializeField]
    protected Rigidbody piston;

    [UnityEngine.SerializeField]
    protected float crushTime = 0.2f;

    [UnityEngine.SerializeField]
    protected float restoreTime = 1.0f;

    [UnityEngine.SerializeField]
    protected Vector3 crushDirection;

    [UnityEngine.SerializeField]
    protected float[] crushRestoreIntervals;
    
    [SerializeThis]
    protected float time = 0;

    [SerializeThis]
    protected CrusherState state = CrusherState.Ready;

    [SerializeThis]
    protected int currentInterval = 0;

    /// <summary>
    /// Captured from the piston in Awake on a fresh level; on load the saved value is used, so the
    /// cycle stays anchored to the same point.
    /// </summary>
    [SerializeThis]
    protected Vector3 originalPosition;
    
    protected enum CrusherState
    {
        Ready, Crushing, Crushed, Restoring
    }

    private RagdollOnCollision ragdollHandler;

    protected override void Awake()
    {
        base.Awake();

        ragdollHandler = GetComponentInChildren<RagdollOnCollision>();

        if (this.IsBeingDeserialized())
        {
            return;
        }
        this.time = 0;
        this.state = CrusherState.Ready;
        this.currentInterval = 0;
        this.originalPosition = piston.position;

        ragdollHandler.IsEnabled = false;
    }

    private void Update()
    {
        if (LevelSerializer.IsDeserializing)
        {
            return;
        }

        // Without intervals the piston never moves; the check also keeps the modulo below from
        // dividing by zero.
        if (crushRestoreIntervals == null || crushRestoreIntervals.Length == 0)
        {
            return;
        }
        time += Time.deltaTime;
        switch (state)
        {
            case CrusherState.Ready:
            case CrusherState.Crushed:
                if (time >= crushRestoreIntervals[this.currentInterval])
                {
                    // Waits consume the intervals in turn. With [2, 3], Ready waits 2 seconds,
                    // Crushed waits 3, and the pattern repeats; with an odd count the two roles
                    // swap on each pass.
                    this.currentInterval = (this.currentInterval + 1) % crushRestoreIntervals.Length;
                    this.time = 0;
                    this.state = (state == CrusherState.Ready) ? CrusherState.Crushing : CrusherState.Restoring;

                    if (this.state == CrusherState.Crushing)
                    {
                        // Collisions turn targets into ragdolls only while the piston is moving
                        // out, not while it rests or returns.
                        ragdollHandler.IsEnabled = true;
                    }
                }
                break;
            case CrusherState.Crushing:
                if (time >= crushTime)
                {
                    // At the end the piston is placed exactly at the full offset, so easing cannot
                    // leave it short.
                    this.piston.MovePosition(this.originalPosition + this.crushDirection);
                    this.time = 0f; 
                    this.state = CrusherState.Crushed;

                    ragdollHandler.IsEnabled = false;
                }
                else
                {
                    float step = time / this.crushTime;
                    // SmoothStep eases in and out; halfway through crushTime the piston is half
                    // way along crushDirection.
                    this.piston.MovePosition(this.originalPosition + Mathf.SmoothStep(0f, 1f, step) * this.crushDirection);
                }
                break;
            case CrusherState.Restoring:
                if (time >= restoreTime)
                {
                    this.piston.MovePosition(this.originalPosition);
                    this.time = 0f;
                    this.state = CrusherState.Ready;
                }
                else
                {
                    // The step runs linearly from 1 to 0, so halfway through restoreTime the
                    // piston sits at half the crush offset.
                    float step = 1f - (time / this.restoreTime);
                    this.piston.MovePosition(this.originalPosition + step * this.crushDirection);
                }
                break;
            default:
                break;
        }
    }
}
