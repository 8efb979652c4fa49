/*
 * Holds scene tuning values and pushes the character speed settings onto every Sellerio and
 * Catcher found at Start. Each speed property writes its field and then the cached array, so a
 * change made at run time reaches those characters at once.
 */
using UnityEngine;
using Assets.Scripts.Events;

public class GameConfig : Singleton<GameConfig>
{
	public float TileSize = 2.0f;
	
	public LayerMask SensorsLayer = 11;
	public LayerMask StimuliLayer = 12;
	
	public bool EnableGA = false;

	public bool VideoPlaybackEnabled = true;
	
	[SerializeField] private float sellerioWalkSpeed = 1.0f;
	[SerializeField] private float sellerioRunSpeed = 2.0f;
	[SerializeField] private float sellerioStealthSpeed = 0.5f;

	[SerializeField] private float catcherWalkSpeed = 0.9f;
	[SerializeField] private float catcherRunSpeed = 1.8f;
	
	/// <summary>
	/// Example: after Start, setting this to 1.5 stores 1.5 and sets WalkSpeed to 1.5 on each
	/// cached Sellerio.
	/// </summary>
	public float SellerioWalkSpeed
	{
        get { return sellerioWalkSpeed; }
		set
		{
            sellerioWalkSpeed = value;
			foreach (Sellerio sellerio in wobos)
			{
				sellerio.WalkSpeed = value;
			}
		}
	}
	
	public float SellerioRunSpeed
	{
        get { return sellerioRunSpeed; }
		set
		{
            sellerioRunSpeed = value;
			foreach (Sellerio sellerio in wobos)
			{
				sellerio.RunSpeed = value;
			}
		}
	}
	
	public float SellerioStealthSpeed
	{
        get { return sellerioStealthSpeed; }
		set
		{
            sellerioStealthSpeed = value;
			foreach (Sellerio sellerio in wobos)
			{
				sellerio.StealthSpeed = value;
			}
		}
	}
	
	public float CatcherWalkSpeed
	{
        get { return catcherWalkSpeed; }
		set
		{
            catcherWalkSpeed = value;
			foreach (Catcher catcher in catchers)
			{
				catcher.WalkSpeed = value;
			}
		}
	}
	
	public float CatcherRunSpeed
	{
        get { return catcherRunSpeed; }
		set
		{
            catcherRunSpeed = value;
			foreach (Catcher catcher in catchers)
			{
				catcher.RunSpeed = value;
			}
		}
	}
	
	/// <summary>
	/// These arrays stay empty until Start fills them. A speed set before Start is only stored, and
	/// Start's loops apply it later.
	/// </summary>
	private Sellerio[] wobos = new Sellerio[0];
	private Catcher[] catchers = new Catcher[0];
	
	

	void Start()
	{
		// FindObjectsOfType returns only active objects that exist at this moment. Characters
		// spawned later are not in the arrays and get no updates from the setters.
		wobos = (Sellerio[])FindObjectsOfType(typeof(Sellerio));
		catchers = (Catcher[])FindObjectsOfType(typeof(Catcher));
		
		foreach (Sellerio sellerio in wobos)
		{
			sellerio.WalkSpeed = sellerioWalkSpeed;
			sellerio.RunSpeed = sellerioRunSpeed;
			sellerio.StealthSpeed = sellerioStealthSpeed;
		}
		
		foreach (Catcher catcher in catchers)
		{
			catcher.WalkSpeed = catcherWalkSpeed;
			catcher.RunSpeed = catcherRunSpeed;
		}
		
	}

	
}
