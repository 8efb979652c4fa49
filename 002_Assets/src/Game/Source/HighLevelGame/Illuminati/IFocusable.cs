/// <summary> An object the camera focuses on; told when the focus ends. </summary>
public interface IFocusable
{
    void FocusEnds();
}
