/*
 * When Sellerio enters the trigger, the base handling runs first and then the demo-finished
 * in-game menu is requested.
 */
using Assets.Scripts.Events;

public class DemoFinished : SellerioTrigger
{
    protected override void SellerioTriggered(Sellerio sellerio)
    {
        base.SellerioTriggered(sellerio);

        EventManager.FireEvent(new DisplayMenuEvent(this, MenuInGameType.DemoFinished));
    }
}
