/// <summary>
/// Empty marker interface that only tags a type.
/// </summary>
public interface IDestroyableEnemy
{
}
