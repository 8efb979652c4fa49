using System;
using UnityEngine;

/// <summary>
/// Pickable object, which somehow connects to magnetic crane through child ActiveObject and button. Base class for other pickables in crane game.
/// </summary>
public class PickableObject : GameBaseBehaviour {
	public delegate void PickableObjectEventHandler(PickableObject sender);

	public event PickableObjectEventHandler Clicked;

	private ActiveObject activeObject;
	private Assets.Scripts.Game.GUIButtonObject guiButton;
	public AudioSource AudioGroundHit;
	[SerializeField] private bool freezeXOnDrop;
	[SerializeThis] private bool _enabled;
	[SerializeThis] private bool _goingUp;
	[SerializeThis] private bool _goingDown;

	[SerializeField] private float height = 2;

	public float Height {
		get {
			return height;
		}
	}

	/// <summary>
	/// Moving objects should not be picked. Only when they stop.
	/// </summary>
	public virtual bool CanBePicked {
		get {
			// Settled means vertical speed under 0.2; GUI and input won't offer an object that is
			// still falling.
			return Mathf.Abs(CachedRigidbody.velocity.y) < 0.2f;
		}
	}

	/// <summary>
	/// There may be more rigidbodies on the object and we need this one.
	/// </summary>
	public virtual Rigidbody PickableRigidbody {
		get {
			return CachedRigidbody;
		}
	}

	protected override void Awake() {
		base.Awake();

		// Takes the first ActiveObject and button among children, inactive ones included; throws
		// if either is missing.
		activeObject = GetComponentsInChildren<ActiveObject>(true)[0];
		guiButton = GetComponentsInChildren<Assets.Scripts.Game.GUIButtonObject>(true)[0];
		guiButton.OnClicked += guiButton_OnClicked;
	}

	void guiButton_OnClicked(object sender, EventArgs e) {
		if (this.Clicked != null) {
            this.Clicked.Invoke(this);
            if (!_goingDown && !_goingUp)
                _goingUp = true;
            else {
                _goingDown = false;
                _goingUp = false;
            }
		}
	}

	// Use this for initialization
	void Start() {
		if (this.IsBeingDeserialized()) {
			return;
		}
		// Fresh objects start with button and active object off; loaded ones are handled in
		// OnDeserialized.
		TurnOff(true);
	}

	private void OnDeserialized() {
		if (!_enabled) {
			TurnOff(true);
		}
	}

	/// <summary>
	/// enables the active object and the button of this object
	/// </summary>
	public void TurnOn() {
		if (_enabled) {
			return;
		}
		_enabled = true;

		activeObject.TurnOn(true);
		guiButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// We need to turn off button, even though it was not turned on. Sometimes its OK to disregard the _enabled flag and call TurnOff(true) method to
	/// make sure everything is turned off.
	/// </summary>
	/// <param name="force">If set to <c>true</c>, won't require the object to actually be turned on in order to turn off.</param>
	public void TurnOff(bool force = false) {
		// force ignores _enabled, e.g. at start when the button may be on while the flag is false.
		if (!force && !_enabled) {
			return;
		}
		_enabled = false;

		activeObject.TurnOff();
		guiButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Called after object is taken by the crane
	/// </summary>
	/// <param name="crane">The crane by which the object was picked</param>
	public virtual void Picked(MagneticCrane crane) {
		// Rotation is locked while hanging. With freezeXOnDrop, the X lock is lifted while carried
		// and restored in Dropped.
		PickableRigidbody.constraints |= RigidbodyConstraints.FreezeRotation;
		if (this.freezeXOnDrop) {
			PickableRigidbody.constraints &= ~RigidbodyConstraints.FreezePositionX;
		}
		// The CollisionTrigger is removed on the first pick.
		var ct = this.GetComponent<CollisionTrigger>();
		Destroy(ct);
	}

	/// <summary>
	/// Called when the object is being dropped
	/// </summary>
	/// <param name="crane">crane, which dropped it</param>
	public virtual void Dropped(MagneticCrane crane) {
		this._dropping = true;
		// Seeded slightly above the current vertical velocity, so at rest the landing check stays
		// inactive until the object actually falls.
		this._speed = this.rigidbody.velocity.y + 0.2f;
		if (this.freezeXOnDrop) {
			PickableRigidbody.constraints |= RigidbodyConstraints.FreezePositionX;
		}
	}

	private float _speed;
	private bool _dropping;

	[SerializeField]
	private bool kinematicAfterFall = true;

	private float sleepTimer;

	private const float KinematicAfter = 0.5f;

	private void Update()
	{		
		if (LevelSerializer.IsDeserializing) 
		{
			return;	
		}

		// Landing sound: while falling, a change of 4 or more in vertical velocity between frames
		// counts as a hit, e.g. -6 to -1. It plays once per drop.
		if (this._dropping) {
			//check sudden fall
			if (this._speed < 0) {
				if (Math.Abs(this.rigidbody.velocity.y - this._speed) >= 4) {
					AudioGroundHit.Play();
					this._dropping = false;
				}
			}
			this._speed = this.rigidbody.velocity.y;
		}

		// After 0.5 s of continuous sleep the body becomes kinematic; any wake-up restarts the
		// count.
		if (!kinematicAfterFall || CachedRigidbody.isKinematic) {
			return;
		}

		if (!CachedRigidbody.IsSleeping()) {
			sleepTimer = 0;
		}
		else {
			sleepTimer += Time.deltaTime;
			if (sleepTimer >= KinematicAfter) {
				CachedRigidbody.isKinematic = true;
				sleepTimer = 0;
			}
		}
	}

	[SerializeField] private float pickablePositionWidth = 2;
	[SerializeField] private float pickablePositionDepth = 8;
	[SerializeField] private float pickableWidth = 2;
	[SerializeField] private float pickableDepth = 2;

	/// <summary>
	/// Index of the first slot whose world X lies within ±pickablePositionWidth/2 (inclusive), or
	/// -1; Z is ignored. With slot X 10 and width 2, the range is 9 to 11.
	/// </summary>
	public virtual int GetPosition(MagneticCrane crane) {
		float x = CachedTransform.position.x;
		float offsetX = pickablePositionWidth / 2;

		for (int i = 0; i < crane.ValidPositionsXCoords.Length; i++) {
			float minX = crane.ValidPositionsXCoords[i] - offsetX;
			float maxX = crane.ValidPositionsXCoords[i] + offsetX;

			if (x >= minX && x <= maxX) {
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Wide box (default 2 by 8) for offering a pick; CanPickNow uses the tighter 2 by 2 box when
	/// the magnet arrives.
	/// </summary>
	public virtual bool IsPickEnabled(MagneticCrane crane, int position) {
		return CheckPosition(crane, position, pickablePositionWidth, pickablePositionDepth);
	}

	public virtual bool CanPickNow(MagneticCrane crane, int position) {
		return CheckPosition(crane, position, pickableWidth, pickableDepth);
	}

	/// <summary>
	/// X is measured against the slot and Z against the crane itself; position must be a valid slot
	/// index.
	/// </summary>
	protected bool CheckPosition(MagneticCrane crane, int position, float positionWidth, float positionDepth) {
		float x = CachedTransform.position.x;
		float offsetWidth = positionWidth / 2;

		float minX = crane.ValidPositionsXCoords[position] - offsetWidth;
		float maxX = crane.ValidPositionsXCoords[position] + offsetWidth;

		if (x < minX || x > maxX) {
			return false;
		}

		float z = CachedTransform.position.z;
		float offsetDepth = positionDepth / 2;

		float minZ = crane.CachedTransform.position.z - offsetDepth;
		float maxZ = crane.CachedTransform.position.z + offsetDepth;

		if (z < minZ || z > maxZ) {
			return false;
		}

		return true;
	}
} // public class PickableObject
