/// <summary>
/// An object that can be destroyed through its DestroyByTesla method.
/// </summary>
public interface ITeslaDestroyable
{
    void DestroyByTesla();
}
