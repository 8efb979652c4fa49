/// <summary> Whether a Conveyor generates objects (the level data's attribute of the tile). </summary>
public enum ConveyorGenerationType
{
	None,
	Generating
}
