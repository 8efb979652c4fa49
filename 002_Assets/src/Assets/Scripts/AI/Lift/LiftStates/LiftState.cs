/// <summary>
/// Binds lift states to a Lift and adds an empty, overridable Triggered hook.
/// </summary>
public abstract class LiftState : BaseState<Lift>
{
    protected LiftState(Lift machine) : base(machine, null)
    { }

    virtual public void Triggered()
    {
    }
}
