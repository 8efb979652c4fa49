/// <summary>
/// When triggered, applies the chosen TriggerAction to every GameAction in GameActions. Activate
/// sets each ActionEnabled true and Deactivate sets it false. Toggle flips each one on its own, so
/// mixed states stay mixed but inverted. triggerState and sender are not read, and the call always
/// returns true.
/// </summary>
public class GameActionEnabler : Triggerable
{
    public TriggerAction Action;
    public GameAction[] GameActions;

    #region Overrides

    protected override bool DoTrigger(int triggerState, UnityEngine.GameObject sender)
    {
        for(int i = 0; i < GameActions.Length; ++i)
        {
            GameAction ga = GameActions[i];
            switch(Action)
            {
                case TriggerAction.Activate:
                    ga.ActionEnabled = true;
                    break;
                case TriggerAction.Deactivate:
                    ga.ActionEnabled = false;
                    break;
                case TriggerAction.Toggle:
                    ga.ActionEnabled = !ga.ActionEnabled;
                    break;
            }
        }

        return true;
    }

    #endregion

    public enum TriggerAction
    {
        Activate,
        Deactivate,
        Toggle
    }
}
