public class CatcherState : BaseState<Catcher>
{
    public CatcherState(Catcher machine) : base(machine, null)
    { }

    /// <summary>
    /// Handles getting alarmed by any intruder.
    /// </summary>
    public virtual void HandleIntruder()
    {
        // Following the intruder is the default reaction; states that need another reaction
        // override this.
        this.Machine.ChangeState(
            this.Machine.GetState<CatcherFollowIntruder>());
    }

    public virtual void CheckSellerioDetection()
    {
    }
}
