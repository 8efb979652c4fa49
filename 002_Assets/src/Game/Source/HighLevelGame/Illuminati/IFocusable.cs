public interface IFocusable
{
    void FocusEnds();
}
