/*
 * Marks an object that blocks pathfinding and can move or be switched on and off, and records
 * changes the pathfinder has not yet handled. The pathfinder polls ActiveChanged and Moved,
 * rebuilds the affected columns, then calls ClearFlags, which stores the current position as the
 * new baseline.
 */
using UnityEngine;

public class DynamicPathFinderObject : PathFinderObject
{
	public Vector3 LastPosition
	{
		get
		{
			return this.lastPosition;
		}
	}

	public bool IsActive
	{
		get
		{
			return this.isActive && base.gameObject.activeInHierarchy;
		}
		set
		{
			if (this.isActive != value)
			{
				this.isActive = value;
				this.activeChanged = true;
			}
		}
	}

	public bool ActiveChanged
	{
		get
		{
			return this.activeChanged;
		}
	}

	public bool Moved
	{
		get
		{
			return this.CachedTransform.position != this.lastPosition;
		}
	}

	public void ClearFlags()
	{
		this.activeChanged = false;
		this.lastPosition = this.CachedTransform.position;
	}

	protected override void Awake()
	{
		base.Awake();
		// Infinity never equals a real position, so Moved stays true until the first ClearFlags.
		this.lastPosition = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
		this.activeChanged = false;
	}

	private void Start()
	{
		if (Singleton<NewPathFinder>.Exists)
		{
			Singleton<NewPathFinder>.Instance.RegisterDynamicObject(this);
		}
	}

	private void OnDisable()
	{
		this.activeChanged = true;
	}

	private void OnEnable()
	{
		this.activeChanged = true;
	}

	public float Width = 2f;

	[SerializeThis]
	[SerializeField]
	private bool isActive = true;

	private Vector3 lastPosition;

	[SerializeThis]
	private bool activeChanged;
}
