/// <summary>
/// Holds four editable corner offsets, and the two top ones default to 2.
/// </summary>
public class PathFinderObject : GameBaseBehaviour
{
	public float LeftBottomOffset;
	public float LeftTopOffset = 2f;
	public float RightBottomOffset;
	public float RightTopOffset = 2f;
}
