/*
 * Shapes a touch sprite can take; Oval is zero, so it is the default.
 */
namespace InControl
{
	public enum TouchSpriteShape
	{
		Oval,
		Rectangle
	}
}
