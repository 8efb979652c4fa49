/// <summary> A Sellerio state that takes new data when its action is used again. </summary>
public interface ISellerioActionState
{
    void NewActionData(SellerioActionData data);
}
