/// <summary> An object the camera focuses on; told when the focus begins and when it ends. </summary>
public interface IFocusable
{
    void FocusBegins();
    void FocusEnds();
}
