/// <summary> A device fed by a PowerGenerator. </summary>
public interface IPowered
{
    bool IsPowered { get; set; }
}
