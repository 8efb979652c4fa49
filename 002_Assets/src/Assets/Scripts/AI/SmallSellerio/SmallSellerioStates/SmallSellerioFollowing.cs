/*
 * Makes the small Sellerio follow a Sellerio through its FollowSellerio component, switching to
 * another Sellerio on request and heading out when a sensor detects an exit.
 */
using UnityEngine;

public class SmallSellerioFollowing : SmallSellerioState
{
    private Sellerio target;
    private FollowSellerio followSellerio;

    public SmallSellerioFollowing(SmallSellerio machine, Sellerio target)
        : base(machine)
    {
        this.target = target;
    }

    public override void Start()
    {
        followSellerio = Machine.GetComponent<FollowSellerio>();
        followSellerio.Follow(target, Machine.moveSpeed);
    }

    public override void Stop()
    {
        followSellerio.Stop();
    }

    public override void RequestFollow(Sellerio sellerio)
    {
        // Repeated requests for the current target are ignored, so following is not restarted.
        if (target == sellerio)
            return;

        followSellerio.Follow(sellerio, Machine.moveSpeed);
        target = sellerio;
    }

    public override void CancelFollow()
    {
        // Cancelling stops following but keeps this state; a later RequestFollow resumes with the
        // new target.
        followSellerio.Stop();
        target = null;
    }

    public override void ObjectDetected(Sensor sensor, GameObject other)
    {
        var exit = other.GetComponent<Exit>();

        if (exit != null)
        {
            // A fresh exiting state is built around the detected exit rather than fetched.
            Machine.ChangeState(new SmallSellerioExiting(Machine, exit));
        }
    }
}
