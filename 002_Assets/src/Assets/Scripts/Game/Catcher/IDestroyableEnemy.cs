/// <summary> An enemy whose fall into ragdoll counts as destroyed. </summary>
public interface IDestroyableEnemy
{
}
