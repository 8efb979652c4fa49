/*
 * After the base handling, fires ExitEnteredEvent with the Sellerio that entered.
 */
using Assets.Scripts.Events;

public class SellerioExit : SellerioTrigger
{
    protected override void SellerioTriggered(Sellerio sellerio)
    {
        base.SellerioTriggered(sellerio);
        EventManager.FireEvent(new ExitEnteredEvent(this, sellerio));
    }
}
