/// <summary>
/// GameAction whose only addition is to enable itself on every Awake, after base setup.
/// </summary>
public class HidingBox : GameAction
{
    #region Overrides

    protected override void Awake()
    {
        base.Awake();
        ActionEnabled = true;
    }
    #endregion
}
