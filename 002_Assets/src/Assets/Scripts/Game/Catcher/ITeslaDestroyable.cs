/// <summary> An object a TeslaCoil's sparks put out of action. </summary>
public interface ITeslaDestroyable
{
    void DestroyByTesla();
}
