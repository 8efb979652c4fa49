/// <summary>
/// Callbacks a path controller receives on a teleport and when a door opens or closes.
/// </summary>
public interface IMovePathControl
{
    void Teleported();
    void DoorOpened(IDoor door);
    void DoorClosed(IDoor door);
}
