/// <summary>
/// Marker component; Pusher only pushes rigidbodies that carry it.
/// </summary>
public class Pushable : GameBaseBehaviour {
}
