/// <summary>
/// Called when focus on this object begins and when it ends.
/// </summary>
public interface IFocusable
{
    void FocusBegins();
    void FocusEnds();
}
