/*
 * Lets an imprisoned character be driven by a scripted path. It keeps its animator's Moving and
 * Speed parameters in step with serialized fields, and it raises and clears the Moving flag when a
 * path starts and finishes.
 */
using UnityEngine;

public class Ep1L03ImprisonedSellerio : GameBaseBehaviour, IScriptedMovementTarget
{
    public Animator Animator { get; private set; }
    private CharacterMovement movement;

    private int AnimVarMoving { get; set; }
    private int AnimVarSpeed { get; set; }

    [SerializeThis]
    private bool animMoving;
    /// <summary>
    /// The backing field is serialized and the setter writes to the animator, so the animator stays
    /// in sync each time the value is set.
    /// </summary>
    public bool AnimMoving
    {
        get { return animMoving; }
        set
        {
            animMoving = value;
            Animator.SetBool(AnimVarMoving, value);
        }
    }

    [SerializeThis]
    private float animSpeed;
    public float AnimSpeed
    {
        get { return animSpeed; }
        set
        {
            animSpeed = value;
            Animator.SetFloat(AnimVarSpeed, value);
        }
    }

    /// <summary>
    /// The animator, the hashes and the movement component must all be fetched before AnimSpeed is
    /// set, because its setter uses both the animator and AnimVarSpeed.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        Animator = GetComponentInChildren<Animator>();
        movement = GetComponent<CharacterMovement>();
        // The walking speed is fixed at 2 whenever the component wakes.
        movement.MoveSpeed = 2f;

        AnimVarMoving = Animator.StringToHash("Moving");
        AnimVarSpeed = Animator.StringToHash("Speed");

        AnimSpeed = 1.0f;
    }

    public CharacterMovement Movement
    {
        get { return movement; }
    }

    public void ScriptedMovementStarted(int direction, bool changeState)
    {
        AnimMoving = true;
    }

    public void ScriptedMovementNextWP(int direction, int wpIdx, bool changeState)
    {
    }

    public void ScriptedMovementFinished(int direction)
    {
        AnimMoving = false;
    }

    /// <summary>
    /// Returning false means the path is walked once and never repeated.
    /// </summary>
    public bool IsMovementLooped()
    {
        return false;
    }
}
