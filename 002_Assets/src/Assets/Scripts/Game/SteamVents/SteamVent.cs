/*
 * Hackable vent that, once its button is clicked, emits steam and moves a child "Collider" along
 * world -Z for ReleaseTime seconds. It then snaps the collider back, disables it and waits another
 * ReleaseTime before it is Ready and shows the button again. The state, timer and GUI flag are
 * serialized, and OnDeserialized restores the button and the ActiveObject highlight from
 * guiDisplayed. IsAvailableForControl is both an inspector setting and saved.
 */
using Assets.Scripts.Game.Crane;
using Assets.Scripts.Triggers;
using UnityEngine;
using System;

namespace Assets.Scripts.Game.SteamVent
{
	public class SteamVent : Hackable
	{
		protected enum SteamVentState
		{
			Ready,
			Blowing,
			Finished
		}

		[SerializeField]
		[SerializeThis]
		private bool IsAvailableForControl = true;

		private Vector3 _position;
		private const float ReleaseTime = 3f;

		[SerializeThis]
		protected SteamVentState state;
		[SerializeThis]
		protected float time;
		[SerializeThis]
		protected bool guiDisplayed;

		private ActiveObject _activeObject;
		private GUIButtonObject _btnAction;

		private BoxCollider _collider;
		private TriggerableHackingProxy _hackingProxy;
		private ParticleSystem[] _steam;

		protected override void Awake()
		{
			base.Awake();
			this._btnAction = FindChildRecursive(this.CachedTransform, "GUIButtonAction").gameObject.GetComponent<GUIButtonObject>();
			this._btnAction.OnClicked += this._btnAction_OnClicked;

			this._activeObject = this.GetComponentInChildren<ActiveObject>();
			this._steam = this.GetComponentsInChildren<ParticleSystem>();
			this._collider = FindChildRecursive(this.CachedTransform, "Collider").gameObject.GetComponent<BoxCollider>();
			// This world position is restored to the collider after every blast, because the blast
			// moves it.
			this._position = this._collider.transform.position;
			foreach (var system in this._steam)
			{
				// Steam stays off until the first blast.
				system.enableEmission = false;
			}
		}

		// ReSharper disable once UnusedMember.Local
		// Here we handle start logic only if no saved data received, if not, first data will be passed into OnDeserialized() method.
		private void Start()
		{
			if (this.IsBeingDeserialized()) return; // Values will be restored in OnDeserialized() method.
			this.TurnOff();
		}

		// ReSharper disable once UnusedMember.Local
		private void OnDeserialized()
		{
			if (this.guiDisplayed)
			{
				this._btnAction.gameObject.SetActive(true);
				this.TurnOn();
			}
			else
			{
				this.TurnOff();
			}
		}

		private void TurnOn()
		{
			this._activeObject.TurnOn(true);
		}

		private void TurnOff()
		{
			this._activeObject.TurnOff();
		}

		private void _btnAction_OnClicked(object sender, EventArgs e)
		{
			if (!this.IsAvailable()) return;
			// DismissGUI sets the state to Ready, so Blowing has to be set after it. In the
			// reverse order, the dismissal would undo the blast.
			DismissGUI();
			this.state = SteamVentState.Blowing;
			this.time = 0f;

			foreach (var system in this._steam)
			{
				system.enableEmission = true;
			}

			this._collider.gameObject.SetActive(true);
		}

		public override bool IsAvailable()
		{
			return this.IsAvailableForControl && this.state == SteamVentState.Ready;
		}

		public override void InvokeGUI(TriggerableHackingProxy hackingProxy)
		{
			this._hackingProxy = hackingProxy;
			if (this.state != SteamVentState.Ready) return;

			this._btnAction.gameObject.SetActive(true);
			this.TurnOn();
			this.guiDisplayed = true;
		}

		void Update()
		{
			switch (this.state)
			{
				case SteamVentState.Ready:
					break;
				case SteamVentState.Blowing:
					var velocity = new Vector3(0, 0, -1);
					time += Time.deltaTime;
					// The step grows with the elapsed time: at time 1 s a frame moves the collider
					// 1 unit along -Z, whatever the frame's length.
					this._collider.transform.position += velocity * time;
					if (this.time >= ReleaseTime)
					{
						this._collider.transform.position = _position;
						this.state = SteamVentState.Finished;
						foreach (var system in this._steam)
						{
							system.enableEmission = false;
						}

						this._collider.gameObject.SetActive(false);
						this.time = 0f;
					}

					break;
				case SteamVentState.Finished:
					this.time += Time.deltaTime;
					// A cooldown equal to ReleaseTime follows each blast. The button is then shown
					// again whether or not a hacking session is open.
					if (this.time >= ReleaseTime)
					{
						this.state = SteamVentState.Ready;
						this._btnAction.gameObject.SetActive(true);
						this.TurnOn();
					}
					break;
			}
		}

		void ActionCancelled(object o, EventArgs eventArgs)
		{
			// _hackingProxy is set only by InvokeGUI, so this needs a prior InvokeGUI call.
			this._hackingProxy.CancelHacking();
			this.DismissGUI();
		}

		public override void DismissGUI()
		{
			this._btnAction.gameObject.SetActive(false);
			this.TurnOff();
			this.guiDisplayed = false;
			// The state is forced to Ready whatever it was, so a dismissal during the cooldown
			// ends it early.
			this.state = SteamVentState.Ready;
			this.TurnOff();
		}
	}
}
