/// <summary> A door that can be opened and closed (blast, prison, vent doors, hiding containers, ...). </summary>
public interface IDoor
{
    bool IsOpen { get; }
    bool IsClosed { get; }
    bool IsOpening { get; }
    bool IsClosing { get; }

    bool Open();
    bool Close();
}
