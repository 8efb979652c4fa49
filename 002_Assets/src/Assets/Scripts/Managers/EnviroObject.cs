/// <summary> The environment objects a level's data can place (parsed by name). </summary>
public enum EnviroObject
{
    Lift,
    Bridge,
    BlastDoor,
    PowerGenerator
}
