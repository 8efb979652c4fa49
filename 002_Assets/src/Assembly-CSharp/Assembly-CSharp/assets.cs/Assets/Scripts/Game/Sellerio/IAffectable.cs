/// <summary> A character hazards act on. </summary>
public interface IAffectable
{
}
