/*
 * Named value ranges an input can span; None is zero, so it is the default.
 */
namespace InControl
{
	public enum InputRangeType
	{
		None,
		MinusOneToOne,
		ZeroToOne,
		ZeroToMinusOne,
		ZeroToNegativeInfinity,
		ZeroToPositiveInfinity,
		Everything
	}
}
