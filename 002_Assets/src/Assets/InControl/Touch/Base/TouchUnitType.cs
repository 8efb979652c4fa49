/*
 * Units a touch measurement can use; Percent is zero, so it is the default.
 */
namespace InControl
{
	public enum TouchUnitType
	{
		Percent,
		Pixels
	}
}
