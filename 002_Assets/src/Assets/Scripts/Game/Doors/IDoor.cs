/// <summary>
/// Door contract: four state queries, plus Open and Close, which each return a bool.
/// </summary>
public interface IDoor
{
    bool IsOpen { get; }
    bool IsClosed { get; }
    bool IsOpening { get; }
    bool IsClosing { get; }

    bool Open();
    bool Close();
}
