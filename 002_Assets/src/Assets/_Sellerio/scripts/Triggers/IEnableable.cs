/// <summary>
/// Contract for anything exposing an enabled flag that can be read and set.
/// </summary>
public interface IEnableable
{
    bool IsEnabled { get; set; }
}
