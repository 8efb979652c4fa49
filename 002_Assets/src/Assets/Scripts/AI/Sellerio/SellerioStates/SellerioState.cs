/*
 * Base for the states of the Sellerio machine. The input and collision hooks do nothing here, so
 * each state overrides only the ones it reacts to. The shared helpers find a walk/jump path and
 * start the movement, place the movement marker, and start jumps. A jump sets the RunJump or
 * AnimJump flag, which blocks a second jump, and a coroutine then lifts the character along a
 * parabola while gravity is off.
 */
using System.Collections;
using UnityEngine;

public abstract class SellerioState : BaseState<Sellerio>
{
    protected SellerioState(Sellerio machine) : base(machine, null) { }

    public virtual bool IsFollowable { get { return true; } }

    public bool StealthSwitchEnabled { get; protected set; }

    public virtual void Clicked(Vector3 pos) { }
    public virtual void DoubleClicked(Vector3 pos) { }
    public virtual void DraggedUp(TKSwipeDirection direction) { }
    public virtual void DraggedDown(TKSwipeDirection direction) { }
    public virtual void OnCollision() { }
    public virtual void ReturnFromShadow() { }

    protected PathResult PrepareMovePath(Vector3 pos)
    {
        return PrepareMovePath(pos, Machine.CachedTransform.position);
    }

    /// <summary>Path from 'from' to 'pos'; Path is null when there is none.</summary>
    protected PathResult PrepareMovePath(Vector3 pos, Vector3 from)
    {
        PathResult result = null;
        // Without a NewPathFinder instance, result stays null and falls through to the empty
        // result below.
        if (Singleton<NewPathFinder>.Exists)
            result = Singleton<NewPathFinder>.Instance.FindPath(from, pos, PathStepType.Walk | PathStepType.JumpDown | PathStepType.Jump);
        // A null result, a null path and an empty path all become PathResult(false, null), so
        // callers only have to test Path for null.
        return result != null && result.Path != null && result.Path.Count > 0 ? result : new PathResult(false, null);
    }

    /// <summary>Starts walking (running on double click) along a path to the clicked point.</summary>
    protected bool MoveOnClick(Vector3 pos, bool doubleClick = false)
    {
        PathResult result = PrepareMovePath(pos);
        if (result.Path == null)
            return false;

        Machine.Running = doubleClick;
        // The final destination is used both as the move's end point and as the marker position.
        Vector3 last = result.Path[result.Path.Count - 1].Destination;
        // A single step that reaches the target is walked directly and keeps the current z. Any
        // other path is handed over whole to MoveToPath.
        if (result.Path.Count == 1 && result.LeadsToTarget)
            Machine.Movement.MoveTo(new Vector3(last.x, last.y, Machine.CachedTransform.position.z), RotationType.Through180, true);
        else
            Machine.Movement.MoveToPath(result.Path, RotationType.Through180);

        SetMovementMarker(last);
        return true;
    }

    protected void SetMovementMarker(Vector3 pos)
    {
        // The marker is looked up by name on every call, and nothing happens when it doesn't
        // exist.
        GameObject marker = GameObject.Find("MovementMarker");
        if (marker == null)
            return;

        marker.transform.position = pos;
        ParticleSystem particles = marker.GetComponentInChildren<ParticleSystem>();
        if (particles != null)
            particles.Play();
    }

    /// <summary>
    /// Jumps: a running jump while moving (or when swiped sideways, towards that side), else a jump on the spot.
    /// </summary>
    protected void Jump(TKSwipeDirection direction)
    {
        // Blocked while jumping isn't controllable, while either jump flag is still set by a
        // running JumpArc, or while sliding.
        if (!Machine.IsControllable(Sellerio.ControlFlags.Jumping) || Machine.RunJump || Machine.AnimJump || Machine.Sliding)
            return;

        bool run = Machine.Movement.State == MovementState.Moving;
        // Left wins if both flags are set. For example, a Left swipe gives -1, Right gives 1, and
        // up or down gives 0.
        float side = (direction & TKSwipeDirection.Left) != 0 ? -1f : (direction & TKSwipeDirection.Right) != 0 ? 1f : 0f;
        if (!run && side != 0f)
        {
            // The ground covered during a running jump, for example RunSpeed 4 × modifier 1.5 ×
            // RunJumpTime 0.5 = 3 units to that side.
            float length = Machine.RunSpeed * Machine.RunJumpSpeedModifier * Machine.RunJumpTime;
            // run becomes whether MoveTo accepted the move. If it failed, the character jumps on
            // the spot instead.
            run = Machine.Movement.MoveTo(Machine.CachedTransform.position + new Vector3(side * length, 0, 0), RotationType.Through180, true);
            if (run && !(Machine.CurrentState is SellerioMove))
                Machine.ChangeState(Machine.GetState<SellerioMove>());
        }

        Machine.OnJumped();
        Machine.StartCoroutine(JumpArc(run));
    }

    private IEnumerator JumpArc(bool run)
    {
        if (run)
            Machine.RunJump = true;
        else
            Machine.AnimJump = true;

        CharacterMovement movement = Machine.Movement;
        // Gravity is switched off so that only the arc sets the height, and it is switched back on
        // after the last step.
        movement.GravityEnabled = false;
        float time = 0f, lastHeight = 0f;
        while (time < Machine.RunJumpTime)
        {
            yield return null;
            // Clamping makes the last step land exactly on t = 1, where the height is 0 again, so
            // the net vertical change is zero.
            time = Mathf.Min(time + Time.deltaTime, Machine.RunJumpTime);
            float t = time / Machine.RunJumpTime;
            // Parabola with its peak at t = 0.5. With RunJumpHeight 2 and t 0.25, the height is 4
            // × 2 × 0.25 × 0.75 = 1.5.
            float height = 4f * Machine.RunJumpHeight * t * (1f - t);
            // Only the change since the last frame is added, so horizontal movement made meanwhile
            // is kept.
            Machine.CachedTransform.position += new Vector3(0, height - lastHeight, 0);
            lastHeight = height;
        }
        movement.GravityEnabled = true;

        if (run)
            Machine.RunJump = false;
        else
            Machine.AnimJump = false;
    }
}
