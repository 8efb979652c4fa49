/// <summary>
/// Idle state that starts following whichever Sellerio requests it by switching to a new following
/// state.
/// </summary>
public class SmallSellerioIdle : SmallSellerioState
{
    public SmallSellerioIdle(SmallSellerio machine) : base(machine) { }

    public override void RequestFollow(Sellerio sellerio)
    {
        Machine.ChangeState(new SmallSellerioFollowing(Machine, sellerio));
    }
}
