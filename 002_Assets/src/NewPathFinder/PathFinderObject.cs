/// <summary>
/// An object the path finder treats as a solid block: its bottom and top at its left and right edge,
/// as offsets from its height. Its colliders are left out of the static gaps.
/// </summary>
public class PathFinderObject : GameBaseBehaviour
{
	public float LeftBottomOffset;
	public float LeftTopOffset = 2f;
	public float RightBottomOffset;
	public float RightTopOffset = 2f;
}
