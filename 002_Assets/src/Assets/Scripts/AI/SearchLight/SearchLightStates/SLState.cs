public class SLState : BaseState<SearchLight>
{
    /// <summary>
    /// Passes null as the second base argument, like the other state bases.
    /// </summary>
    public SLState(SearchLight machine) : base(machine, null)
    { }
}
