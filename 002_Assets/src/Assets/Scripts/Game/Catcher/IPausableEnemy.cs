/// <summary>
/// Lets callers pause and resume an object through Pause and Unpause.
/// </summary>
public interface IPausableEnemy
{
    void Pause();
    void Unpause();
}
