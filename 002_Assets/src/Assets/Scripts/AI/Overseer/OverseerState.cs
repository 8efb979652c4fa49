/// <summary>
/// Ties overseer states to an Overseer machine and adds no behaviour of its own.
/// </summary>
public class OverseerState : BaseState<Overseer>
{
    public OverseerState(Overseer machine) : base(machine, null)
    { }
}
