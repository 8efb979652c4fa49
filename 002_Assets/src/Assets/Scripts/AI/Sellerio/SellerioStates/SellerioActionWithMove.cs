using UnityEngine;

using Solvino.Extensions;

public abstract class SellerioActionWithMove : SellerioState
{
    /// <summary>
    /// Phases in order: walk to the action point, perform it, walk back.
    /// </summary>
    protected enum SellerioActionWithMoveState
    {
        MoveToAction,
        Action,
        MoveBack
    }

    private const float TargetDistanceTolerance = 0.2f;
    /// <summary>
    /// A 0.2 unit tolerance compared squared, which is 0.04.
    /// </summary>
    private const float TargetDistanceToleranceSqr = TargetDistanceTolerance * TargetDistanceTolerance;
    protected const float CameraZoomTime = 2.0f;

    [SerializeThis]
    protected SellerioActionWithMoveState state;
    [SerializeThis]
    protected Vector3 returnPosition;
    [SerializeThis]
    protected Vector3 actionPosition;

    protected abstract void StartAction();

    protected abstract void DoAction();

    protected abstract Vector3 ActionPosition { get; }

    public SellerioActionWithMove() : this(null) { }
    public SellerioActionWithMove(Sellerio machine) : base(machine) { }

    public override void Start()
    {
        Machine.ActionEnabled = false;
        Machine.MoveToAction  = true;
        Machine.AnimMoving    = true;

        // Read once and serialized, so the target stays fixed for the whole action, even across a
        // save.
        this.actionPosition = this.ActionPosition;
        // The way back is the action point with z set to 0.
        this.returnPosition = this.actionPosition.SetZ(0);

        // Belt movement is off for the whole action. Stop turns it back on.
        Machine.MovedByBelt.IsActive = false;

        this.state = SellerioActionWithMoveState.MoveToAction;
        // If MoveTo fails, the state falls straight back to idle and clears MoveToAction.
        if (!Machine.Movement.MoveTo(this.actionPosition, RotationType.Through0, true))
        {
            // Can't move to action -> Go back to idle
            Machine.MoveToAction = false;
            Machine.ChangeState(Machine.GetState<SellerioIdle>());
        }
    }
    
    public override void Execute()
    {
        // Base logic runs before the phase handling every frame.
        base.Execute();
        
        switch (this.state)
        {
            case SellerioActionWithMoveState.MoveToAction:

                if (Machine.Movement.State == MovementState.Stopped)
                {    
                    // Failed to reach target :/
                    if (Vector2.SqrMagnitude(Machine.CachedTransform.position.Vec2XZ() - this.actionPosition.Vec2XZ())
                        > TargetDistanceToleranceSqr)
                    {
                        this.UnzoomCamera();
                        this.StopAction();
                    }
                    // Got there
                    else
                    {                        
                        // Get the Action instead                        
                        state = SellerioActionWithMoveState.Action;
                        this.StartAction();
                    }
                }

                break;

            case SellerioActionWithMoveState.Action:
                
                // Runs every frame until a subclass calls StopAction.
                this.DoAction();
                break;

            case SellerioActionWithMoveState.MoveBack:
                
                if (Machine.Movement.State == MovementState.Stopped)
                {
                    // Finished returning -> Go back to idle
                    Machine.MoveToAction = false;
                    Machine.ChangeState(Machine.GetState<SellerioIdle>());
                }
                else if (!Machine.AnimMoving)
                {
                    // Also, if does not go to Idle, Sellerio will switch machine's State to Work and
                    // will not play it's work animation. Fix it here.
                    Machine.AnimMoving = true;
                }

                break;
        }
    }

    public override void Stop()
    {
        Machine.MovedByBelt.IsActive = true;
        // If it's interrupted by player input or run action, callback might not be called.
        Machine.MoveToAction = false;
    }

    /// <summary>
    /// Stops the action. Stop is not called in this function. It assumes machine's state is moving
    /// to the {returnPosition}. They are place here for the potential usage in overriden version,
    /// in case some part of stop operation should silent.
    /// </summary>
    protected virtual void StopAction()
    {
        if (this.state == SellerioActionWithMoveState.MoveToAction && Machine.Movement.MovingInX)
        {
            // It's moving closer by ray intersections, so don't bother moving there again
            Machine.Movement.Stop();
        }
        else
        {
            Machine.Movement.MoveTo(this.returnPosition, RotationType.Through180, true);
        }
        // StopAction always ends in MoveBack, even when the movement was only stopped.
        this.state = SellerioActionWithMoveState.MoveBack;
    }

    public override void Clicked(Vector3 pos)
    {
        // Clicks interrupt only the approach. During Action and MoveBack they are ignored.
        if (this.state == SellerioActionWithMoveState.MoveToAction)
        {
            // Fix the dragging from one to another problem
            if (this.PrepareMovePath(pos).Path != null)
            {
                this.UnzoomCamera();
                this.StopAction();
            }
        }
    }

    public override void DoubleClicked(Vector3 pos)
    {
        // A double click acts like a single click here and does not make the character run.
        this.Clicked(pos);
    }

    protected void ZoomCamera(float zoomTime = CameraZoomTime)
    {
        var camera = GameManager.Instance.ActiveCamera;
        // Lowers the vertical offset to 60%, so an offset y of 5 becomes 3. Distance becomes 4.5
        // and rotation (0, 10).
        var newOffset = new Vector3(
            camera.Offset.x,
            camera.Offset.y * 0.6f,
            camera.Offset.z);
        camera.SetTempTarget(camera.Target, newOffset, zoomTime);
        camera.SetTempDistance(4.5f);
        camera.SetTempRotation(0, 10);
    }

    protected void UnzoomCamera()
    {
        var camera = GameManager.Instance.ActiveCamera;
        camera.SetTempTarget(null, 0);
    }
}
