/// <summary>
/// Receives calls as scripted movement starts, reaches each waypoint index and finishes, and
/// reports whether it loops.
/// </summary>
public interface IScriptedMovementTarget
{
    CharacterMovement Movement { get; }

    void ScriptedMovementStarted(int direction, bool changeState);
    void ScriptedMovementNextWP(int direction, int wpIdx, bool changeState);
    void ScriptedMovementFinished(int direction);
    bool IsMovementLooped();
}
