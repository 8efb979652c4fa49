/// <summary>
/// Raises ColliderDisabled with CachedCollider whenever this component is disabled, but only if a
/// cached collider exists.
/// </summary>
public class ColliderNotifier : GameBaseBehaviour
{
	public event ColliderDisabledHandler ColliderDisabled;

	protected void OnColliderDisabled()
	{
		if (this.ColliderDisabled != null)
		{
			this.ColliderDisabled(CachedCollider);
		}
	}

	private void OnDisable()
	{
		if (CachedCollider != null)
		{
			OnColliderDisabled();
		}
	}
}
