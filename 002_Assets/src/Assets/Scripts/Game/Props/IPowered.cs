/// <summary>
/// Objects with a powered flag that can be read and set.
/// </summary>
public interface IPowered
{
    bool IsPowered { get; set; }
}
