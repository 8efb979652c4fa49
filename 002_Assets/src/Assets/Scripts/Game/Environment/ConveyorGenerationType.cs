/// <summary>
/// Two conveyor generation modes: None and Generating.
/// </summary>
public enum ConveyorGenerationType
{
	None,
	Generating
}
