/// <summary>
/// Four kinds of environment object as enum values, numbered from zero.
/// </summary>
public enum EnviroObject
{
    Lift,
    Bridge,
    BlastDoor,
    PowerGenerator
}
