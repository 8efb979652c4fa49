/*
 * Hackable conveyor that holds a crate at its own position and, when its action button is clicked,
 * launches the crate with an impulse along its forward axis. Unless it is single-use, a
 * replacement crate slides in from behind over RestartTime and the conveyor becomes Ready again.
 * The state, timer and GUI flags are serialized, but the crate references are not, so Init
 * rebuilds the crates from the saved state, both on a fresh Start and in OnDeserialized.
 */
using System;
using Assets.Scripts.Triggers;
using UnityEngine;

public class ShootingConveyor : Assets.Scripts.Game.Crane.Hackable
{
	[SerializeField]
	private GameObject cratePrefab;

	[SerializeField]
	private bool singleUse;

	[SerializeThis]
	private ShootingConveyorState state;

	[SerializeThis]
	private float time;

	[SerializeThis]
	private bool guiDisplayed;

	[SerializeThis]
	private bool hacking;

	[SerializeField]
	private float crateMoveSpeed = 2f;

	[SerializeField]
	private float restartTime = 4f;

	[SerializeField]
	private float shootForce = 2f;

	private GameObject currentCrate;
	private GameObject nextCrate;
	private Assets.Scripts.Game.GUIButtonObject _btnAction;

	private enum ShootingConveyorState
	{
		Ready,
		Preparing,
		Finished
	}

	public GameObject CratePrefab { get { return this.cratePrefab; } }

	public bool SingleUse { get { return this.singleUse; } }

	public float CrateMoveSpeed { get { return this.crateMoveSpeed; } }

	public float RestartTime { get { return this.restartTime; } }

	public float ShootForce { get { return this.shootForce; } }

	protected override void Awake()
	{
		base.Awake();
		// The prefab must contain a child named "GUIButtonAction" with a GUIButtonObject, or Awake
		// throws.
		this._btnAction = FindChildRecursive(this.CachedTransform, "GUIButtonAction").gameObject.GetComponent<Assets.Scripts.Game.GUIButtonObject>();
		this._btnAction.OnClicked += this._btnAction_OnClicked;

		// The click handler is attached before this return, so loaded and fresh objects both get
		// it.
		if (this.IsBeingDeserialized()) return; // Values are deserialized, not initialized.
		this.state = ShootingConveyorState.Ready;
		this.time = 0f;
	}

	private void Start()
	{
		if (this.IsBeingDeserialized()) return; // Values are deserialized in OnDeserialized(), not initialized.
		this.Init();
	}

	// ReSharper disable once UnusedMember.Local
	private void OnDeserialized()
	{
		this.Init();
	}

	private void TurnOn()
	{
		this.guiDisplayed = true;
		this._btnAction.gameObject.SetActive(true);
		SetCrateActive(this.currentCrate, true);
	}

	private void TurnOff()
	{
		this.guiDisplayed = false;
		this._btnAction.gameObject.SetActive(false);
		SetCrateActive(this.currentCrate, false);
	}

	private void SetCrateActive(GameObject crate, bool enabled)
	{
		if (crate == null) return;
		var activeObject = crate.GetComponentInChildren<ActiveObject>();
		if (activeObject == null) return;
		if (enabled)
			activeObject.TurnOn(true);
		else
			activeObject.TurnOff();
	}

	protected void Init()
	{
		if (this.state == ShootingConveyorState.Finished)
		{
			this.TurnOff();
			return;
		}

		if (this.state == ShootingConveyorState.Ready)
		{
			// Ready: one crate sits at the conveyor, and a reusable conveyor also spawns the next
			// crate at the start position behind it.
			this.currentCrate = (GameObject)Instantiate(CratePrefab, this.CachedTransform.position, Quaternion.identity);
			this.SetCrateActive(this.currentCrate, false);
			if (!this.SingleUse)
			{
				this.nextCrate = this.CreateNextCrate();
				this.SetCrateActive(this.nextCrate, false);
			}
		}
		else if (this.state == ShootingConveyorState.Preparing)
		{
			// Preparing: only the incoming crate exists. It spawns at the start position, and
			// Update moves it from there using the restored timer, so the slide resumes partway.
			this.currentCrate = this.CreateNextCrate();
			this.SetCrateActive(this.currentCrate, false);
		}

		if (this.guiDisplayed)
			TurnOn();
		else
			TurnOff();
	}

	public override bool IsAvailable()
	{
		// Once a single-use conveyor has fired, it stops offering itself for hacking.
		return this.state != ShootingConveyorState.Finished;
	}

	private void _btnAction_OnClicked(object sender, EventArgs e)
	{
		// Clicks while a crate is still arriving, or after the last shot, are ignored.
		if (state != ShootingConveyorState.Ready) return;
		this.TurnOff();
		this.Shoot();
	}

	private void Shoot()
	{
		// Clearing isKinematic hands the crate to physics, and the impulse is applied once, so its
		// speed depends on the crate's mass.
		Rigidbody r = this.currentCrate.rigidbody;
		r.isKinematic = false;
		r.AddForce(ShootForce * this.CachedTransform.forward, ForceMode.Impulse);
		// On a single-use conveyor nextCrate was never created, so currentCrate becomes null here,
		// which is harmless because the state becomes Finished.
		this.currentCrate = this.nextCrate;
		if (!this.SingleUse)
		{
			this.time = 0f;
			this.state = ShootingConveyorState.Preparing;
		}
		else
		{
			this.state = ShootingConveyorState.Finished;
		}
	}

	public override void InvokeGUI(TriggerableHackingProxy hackingProxy)
	{
		// The hacking flag is kept even when the conveyor is not Ready, so Update can show the
		// button as soon as the next crate arrives.
		hacking = true;
		if (state != ShootingConveyorState.Ready) return;
		this.TurnOn();
	}

	public override void DismissGUI()
	{
		hacking = false;
		this.TurnOff();
	}

	private GameObject CreateNextCrate()
	{
		GameObject g = (GameObject)Instantiate(CratePrefab, this.NextCrateStartPosition, Quaternion.identity);
		SetCrateActive(g, false);
		return g;
	}

	private Vector3 NextCrateStartPosition
	{
		get
		{
			// The crate starts RestartTime * CrateMoveSpeed behind the conveyor, so covering that
			// distance in RestartTime gives CrateMoveSpeed. With the defaults that is 4 * 2 = 8
			// units along -forward.
			float distance = this.RestartTime * CrateMoveSpeed;
			return this.CachedTransform.position - distance * this.CachedTransform.forward;
		}
	}

	private void Update()
	{
		if (this.state == ShootingConveyorState.Finished)
		{
			// Disabling the component stops further Update calls after the final shot.
			this.enabled = false;
			return;
		}
		if (this.state == ShootingConveyorState.Ready) return;

		this.time += Time.deltaTime;

		if (this.state == ShootingConveyorState.Preparing)
		{
			float k;
			if (this.time >= this.RestartTime)
			{
				k = 1f;
				this.state = ShootingConveyorState.Ready;
				if (!this.SingleUse)
				{
					// When the incoming crate arrives, the following crate is spawned at once at
					// the start position, hidden from interaction.
					this.nextCrate = this.CreateNextCrate();
				}
				if (hacking)
					this.TurnOn();
			}
			else
			{
				k = this.time / RestartTime;
			}
			// k runs from 0 to 1. For example, with RestartTime 4 and time 2 the crate is halfway,
			// 4 units behind the conveyor.
			this.currentCrate.transform.position = Vector3.Lerp(this.NextCrateStartPosition, this.CachedTransform.position, k);
		}
	}
}
