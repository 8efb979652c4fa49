/// <summary>
/// An object that exposes its RagdollSwitcher through this interface.
/// </summary>
public interface IChargeable
{
    RagdollSwitcher RagdollSwitcher { get; }
}
