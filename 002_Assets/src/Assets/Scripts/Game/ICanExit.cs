/// <summary>
/// Implemented by objects that can leave through an Exit.
/// </summary>
public interface ICanExit
{
    void Exit(Exit exit);
}
