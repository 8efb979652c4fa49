/// <summary> A Sellerio state that waits for the player's action button. </summary>
public interface ISellerioStateWithInput
{
    bool InputEnabled { get; }

    void SendInput();
}
