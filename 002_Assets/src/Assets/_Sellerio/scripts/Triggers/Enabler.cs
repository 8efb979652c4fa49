using UnityEngine;

public class Enabler : Triggerable
{
    public GameObject Enableable; //!< Object to be enabled / disabled

    private IEnableable _enableable;

    /// <summary>
    /// Change the state after each trigger.
    /// </summary>
    public bool SwitchState; //!< Toggle Enabler.state after each trigger

    /// <summary>
    /// on/off state of Target.
    /// </summary>
    [SerializeThis]
    public bool State = true;

    protected override void Awake()
    {
        base.Awake();

        // Looked up once; if no IEnableable is found, every trigger returns false.
        _enableable = Enableable.GetInterfaceComponent<IEnableable>();
    }

    protected override bool DoTrigger(int triggerState, GameObject sender)
    {
        if(_enableable == null)
            return false;

        _enableable.IsEnabled = State;

        // Applies State, then flips it, so successive triggers give true, false, true.
        if(SwitchState)
            State = !State;

        return true;
    }
}
