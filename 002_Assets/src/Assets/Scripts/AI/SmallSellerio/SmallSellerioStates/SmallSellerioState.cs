/// <summary>
/// Base for small-Sellerio states, adding empty follow-request and cancel hooks for subclasses to
/// override.
/// </summary>
public abstract class SmallSellerioState : BaseState<SmallSellerio>
{
    protected SmallSellerioState(SmallSellerio machine) : base(machine, null) { }

    public virtual void RequestFollow(Sellerio sellerio) {}
    public virtual void CancelFollow() {}
}
