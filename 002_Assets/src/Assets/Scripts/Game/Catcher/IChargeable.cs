/// <summary> An enemy that recharges at a Charger. </summary>
public interface IChargeable
{
    RagdollSwitcher RagdollSwitcher { get; }
}
