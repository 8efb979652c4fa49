/// <summary>
/// Exposes a ManualTrigger on the same GameObject as a GameAction: it reports enabled and waiting
/// for the camera only when that trigger exists and says so, and DoAction fires the trigger.
/// </summary>
public class ActionTrigger : GameAction
{
    protected ManualTrigger trigger;

    #region overrides
    public override bool ActionEnabled
    {
        get  
        {
            if(trigger == null)
                return false;
            return trigger.TriggerEnabled;
        }
    }
    
    public bool WaitingForCamera
    {
        get { return trigger == null ? false : trigger.WaitingForCamera; }
    }

    protected override void Awake()
    {
        base.Awake();
        trigger = GetComponent<ManualTrigger>();
    }

    public override void DoAction()
    {
        trigger.DoTrigger();
    }
    #endregion
}
