/// <summary>
/// Empty marker interface that declares no members.
/// </summary>
public interface IAffectable
{
}
