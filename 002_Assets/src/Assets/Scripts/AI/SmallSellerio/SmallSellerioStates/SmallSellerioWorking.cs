/// <summary>
/// Working state that drops its work and follows any Sellerio that requests it.
/// </summary>
public class SmallSellerioWorking : SmallSellerioState
{
    public SmallSellerioWorking(SmallSellerio machine) : base(machine) { }

    public override void RequestFollow(Sellerio sellerio)
    {
        Machine.ChangeState(new SmallSellerioFollowing(Machine, sellerio));
    }
}
