/// <summary> A character that can leave the level through an Exit. </summary>
public interface ICanExit
{
    void Exit(Exit exit);
}
