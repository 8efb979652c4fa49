/// <summary> Told by the MovePath steps what they did. </summary>
public interface IMovePathControl
{
    void Teleported();
    void DoorOpened(IDoor door);
    void DoorClosed(IDoor door);
}
