/*
 * Swings a powered spotlight back and forth about RotationAxis from its starting rotation. It
 * watches two trigger volumes, the light cone and the hiding spots, for colliders whose parent has
 * a Sellerio. Trigger callbacks only record the new state and set resolve. Update compares that
 * state with the previous frame and, if it changed, fires IntruderFound when the Sellerio is lit
 * and in no hiding spot, or IntruderLost otherwise. Switching power on or off enables or disables
 * both triggers and the hanging light.
 */
using UnityEngine;

public class PatrolSpotlight : GameBaseBehaviour, IPowered
{
	public Transform Spotlight;

	public Vector3 RotationAxis = Vector3.up;

	public float RotationSpeed;

	public float AngleRange;

	public bool PoweredFromStart = true;

	[SerializeThis]
	private bool _powered;

	[SerializeField]
	protected TriggerHelper LightConeTrigger;

	[SerializeField]
	protected TriggerHelper HidingSpotsTrigger;

	private GameObject[] _hidingSpots;

	[SerializeThis]
	private Quaternion startRotation;

	[SerializeThis]
	protected float time;

	protected bool prevSellerioInLight;

	protected bool currSellerioInLight;

	protected int prevSellerioInShadow;

	protected int currSellerioInShadow;

	protected bool resolve;

	/// <summary>
	/// Power controls detection as well as the light: an unpowered spotlight stops moving and
	/// raises no trigger events.
	/// </summary>
	public bool IsPowered
	{
		get
		{
			return _powered;
		}
		set
		{
			_powered = value;
			LightConeTrigger.gameObject.SetActive(_powered);
			HidingSpotsTrigger.gameObject.SetActive(_powered);
			HangingLight hangingLight = Spotlight.GetComponent<HangingLight>();
			if (hangingLight != null)
			{
				hangingLight.IsPowered = _powered;
			}
		}
	}

	/// <summary>
	/// Built on first use from the children of the hiding-spots trigger, then cached.
	/// </summary>
	public GameObject[] HidingSpots
	{
		get
		{
			if (_hidingSpots == null)
			{
				_hidingSpots = new GameObject[HidingSpotsTrigger.CachedTransform.childCount];
				for (int i = 0; i < _hidingSpots.Length; i++)
				{
					_hidingSpots[i] = HidingSpotsTrigger.CachedTransform.GetChild(i).gameObject;
				}
			}
			return _hidingSpots;
		}
	}

	private void Start()
	{
		if (Spotlight == null)
		{
			return;
		}
		LightConeTrigger.TriggerEnter += LightEntered;
		LightConeTrigger.TriggerExit += LightExited;
		HidingSpotsTrigger.TriggerEnter += ShadowEntered;
		HidingSpotsTrigger.TriggerExit += ShadowExited;
		// The detection counters are not saved, so they are reset on every start, including after
		// a restore.
		currSellerioInShadow = (prevSellerioInShadow = 0);
		currSellerioInLight = (prevSellerioInLight = false);
		resolve = false;
		if (!this.IsBeingDeserialized())
		{
			IsPowered = PoweredFromStart;
			time = 0f;
			startRotation = Spotlight.rotation;
		}
	}

	private void OnDestroy()
	{
		LightConeTrigger.TriggerEnter -= LightEntered;
		LightConeTrigger.TriggerExit -= LightExited;
		HidingSpotsTrigger.TriggerEnter -= ShadowEntered;
		HidingSpotsTrigger.TriggerExit -= ShadowExited;
	}

	private void LightEntered(TriggerHelper sender, Collider other)
	{
		// The trigger collider sits on a child, so the Sellerio is looked up on that collider's
		// parent.
		Sellerio sellerio = other.transform.parent.GetComponent<Sellerio>();
		if (sellerio != null)
		{
			currSellerioInLight = true;
			resolve = true;
		}
	}

	private void LightExited(TriggerHelper sender, Collider other)
	{
		Sellerio sellerio = other.transform.parent.GetComponent<Sellerio>();
		if (sellerio != null)
		{
			currSellerioInLight = false;
			resolve = true;
		}
	}

	private void ShadowEntered(TriggerHelper sender, Collider other)
	{
		Sellerio sellerio = other.transform.parent.GetComponent<Sellerio>();
		if (sellerio != null)
		{
			// This counts overlapping hiding spots. Entering two gives 2, and leaving one leaves
			// 1, so the Sellerio stays hidden. Max keeps extra exits from going negative.
			currSellerioInShadow = Mathf.Max(0, currSellerioInShadow + 1);
			sellerio.IsHiddenInShadow = currSellerioInShadow > 0;
			resolve = true;
		}
	}

	private void ShadowExited(TriggerHelper sender, Collider other)
	{
		Sellerio sellerio = other.transform.parent.GetComponent<Sellerio>();
		if (sellerio != null)
		{
			currSellerioInShadow = Mathf.Max(0, currSellerioInShadow - 1);
			sellerio.IsHiddenInShadow = currSellerioInShadow > 0;
			resolve = true;
		}
	}

	private void Update()
	{
		if (LevelSerializer.IsDeserializing)
		{
			return;
		}
		if (Spotlight == null)
		{
			return;
		}
		if (resolve)
		{
			// Several trigger events in one frame are resolved together. Entering the light and a
			// hiding spot in the same frame gives IntruderLost, not IntruderFound. A change that
			// leaves the Sellerio unlit also fires IntruderLost.
			if (prevSellerioInLight != currSellerioInLight || prevSellerioInShadow != currSellerioInShadow)
			{
				if (currSellerioInLight && currSellerioInShadow <= 0)
				{
					EventManager.FireEvent(new IntruderFoundAlarmEvent(this, Singleton<GameManager>.Instance.ActiveSellerio.CachedTransform.position));
				}
				else
				{
					EventManager.FireEvent(new IntruderLostAlarmEvent(this, Singleton<GameManager>.Instance.ActiveSellerio.CachedTransform.position));
				}
			}
			prevSellerioInShadow = currSellerioInShadow;
			prevSellerioInLight = currSellerioInLight;
			resolve = false;
			if (Debug.isDebugBuild)
			{
				Debug.Log("L: " + currSellerioInLight + "   S: " + (currSellerioInShadow > 0));
			}
		}
		if (IsPowered)
		{
			time += Time.deltaTime * RotationSpeed;
			// The angle swings between -AngleRange and +AngleRange degrees, and RotationSpeed sets
			// how fast the phase advances.
			float angle = AngleRange * Mathf.Sin(time % 6.28318548f);
			Spotlight.rotation = startRotation * Quaternion.AngleAxis(angle, RotationAxis);
		}
	}
}
