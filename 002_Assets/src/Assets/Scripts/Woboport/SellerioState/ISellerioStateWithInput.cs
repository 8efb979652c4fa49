/// <summary>
/// Contract for a state that reports whether input is enabled and sends it.
/// </summary>
public interface ISellerioStateWithInput
{
    bool InputEnabled { get; }

    void SendInput();
}
