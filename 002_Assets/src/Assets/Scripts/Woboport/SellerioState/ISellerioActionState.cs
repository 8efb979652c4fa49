/// <summary>
/// Contract for a state that is handed each new SellerioActionData.
/// </summary>
public interface ISellerioActionState
{
    void NewActionData(SellerioActionData data);
}
