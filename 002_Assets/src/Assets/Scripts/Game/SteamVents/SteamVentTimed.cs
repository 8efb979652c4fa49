/*
 * Triggerable steam vent that, while active, cycles between blowing and stopped on the repeating
 * schedule in OnOffIntervals, optionally after one InitialBurst-long blast. Rigidbodies inside the
 * child TriggerHelper are tracked in _collisions. On each blowing frame ApplySteamEffect pushes
 * them along the vent's local -Y, stops Sellerio and Catcher movement, can request Sellerio's
 * death and can switch ragdolls on. Resolve keeps particles and audio in step with IsActive and
 * _state and runs whenever either changes. The IsActive setter also mirrors the state into
 * TriggerState.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Game.SteamVent
{
	public class SteamVentTimed : Triggerable
	{
		public float SteamPower = 20;
		public bool IsEnabledFromStart = true;
		public bool BurstOnStart = false;
		public float InitialBurst = 4.0f;
		[SerializeThis]
		public float[] OnOffIntervals = new float[] { 3f, 3f };

		public bool TurnOnRagdoll = false;

		public AudioSource AudioSteamExhaust;

		private ParticleSystem[] _steam;

		protected enum SteamVentState
		{
			Stopped,
			Blowing,
			InitialBurstBlowing
		}

		[SerializeThis]
		private SteamVentState _state;

		[SerializeThis]
		private float _time;

		protected List<Rigidbody> _collisions;

		[SerializeThis]
		private bool _isActive;

		private TriggerHelper _trigger;
		protected KillSellerioWithDelay sellerioKill;

		public bool IsActive
		{
			get { return this._isActive; }
			protected set
			{
				this._isActive = value;
				// TriggerState is 1 while active and 0 otherwise, matching how DoTrigger reads it.
				this.TriggerState = this._isActive ? 1 : 0;
				Resolve();
			}
		}

		protected override void Awake()
		{
			base.Awake();

			this._collisions = new List<Rigidbody>();
			this._steam = this.GetComponentsInChildren<ParticleSystem>();
			this.sellerioKill = this.GetComponent<KillSellerioWithDelay>();

			this._trigger = this.GetComponentInChildren<TriggerHelper>();
			this._trigger.TriggerEnter += this.TriggerOnTriggerEnter;
			this._trigger.TriggerExit += this.TriggerOnTriggerExit;

			// Emission is cleared only for fresh objects. Loaded ones get their emission from
			// Resolve in OnDeserialized.
			if (this.IsBeingDeserialized()) return; // Initial values will be passed into OnDeserialized() methods
			foreach (var system in this._steam)
			{
				system.enableEmission = false;
			}
		}

		// ReSharper disable once UnusedMember.Local
		//Will be called if and only if deserializer found some data and passed it to deserializer wonderland.
		protected void OnDeserialized()
		{
			Resolve();
		}

		// ReSharper disable once UnusedMember.Local
		private void OnDestroy()
		{
			this._trigger.TriggerEnter -= this.TriggerOnTriggerEnter;
			this._trigger.TriggerExit -= this.TriggerOnTriggerExit;
		}

		protected void SetState(SteamVentState state)
		{
			this._state = state;
			this.Resolve();
		}

		private void TriggerOnTriggerExit(TriggerHelper sender, Collider other)
		{
			// Each rigidbody is listed once, so leaving through any one of its colliders removes
			// it. Colliders without a rigidbody add a null entry, which ApplySteamEffect skips.
			if (this._collisions.Contains(other.attachedRigidbody))
			{
				this._collisions.Remove(other.attachedRigidbody);
			}
		}

		private void TriggerOnTriggerEnter(TriggerHelper sender, Collider other)
		{
			if (!this._collisions.Contains(other.attachedRigidbody))
			{
				this._collisions.Add(other.attachedRigidbody);
			}
		}

		// ReSharper disable once UnusedMember.Local
		// Starts only if no data received from serializer, if not, values are deserialized into OnDeserialized() im MonoteBehaviour
		private void Start()
		{
			if (this.IsBeingDeserialized()) return;
			// The setter runs Resolve. _state starts at its default, Stopped, so a plain start
			// shows no steam until Update computes the schedule.
			this.IsActive = this.IsEnabledFromStart;
			if (this.IsActive && this.BurstOnStart)
			{
				this.SetState(SteamVentState.InitialBurstBlowing);
			}
		}

		public void Enable(bool burst = false)
		{
			// The reset timer makes the schedule start again from its first, blowing, interval.
			this._time = 0f;
			this.IsActive = true;
			this.SetState(burst ? SteamVentState.InitialBurstBlowing : SteamVentState.Blowing);
		}


		public void Disable()
		{
			// _time and _state are kept, so a later reactivation through DoTrigger resumes the
			// schedule where it paused.
			this.IsActive = false;
		}

		protected virtual void ApplySteamEffect()
		{
			for (var i = 0; i < this._collisions.Count; i++)
			{
				if (this._collisions[i] == null) continue;

				// Local down, converted to world space and scaled by SteamPower * deltaTime.
				// VelocityChange adds it directly, ignoring mass. For example, SteamPower 20 at
				// deltaTime 0.02 adds 0.4 units/s per frame.
				var direction = this.CachedTransform.TransformVector(new Vector3(0, -1, 0)) * this.SteamPower * Time.deltaTime;

				this._collisions[i].AddForce(direction, ForceMode.VelocityChange);
				var sellerio = this._collisions[i].GetComponent<Sellerio>();
				var catcher = this._collisions[i].GetComponent<Catcher>();
				if (sellerio != null)
				{
					sellerio.Movement.Stop();
					// KillSellerioWithDelay is optional here and is called on every blowing frame
					// the Sellerio stays inside.
					if (sellerioKill != null)
						sellerioKill.KillSellerio();
				}

				if (catcher != null)
				{
					catcher.Movement.Stop();
				}

				if (!this.TurnOnRagdoll) continue;
				var aragdoll = this._collisions[i].GetComponent<RagdollSwitcher>();
				if (aragdoll == null) continue;
				var rbs = aragdoll.RagdollModel.GetComponentsInChildren<Rigidbody>();
				// On the first switch, the velocities of the non-kinematic bones are zeroed before
				// they are pushed. On later frames every bone is pushed.
				if (!aragdoll.Ragdoll)
				{
					aragdoll.Ragdoll = true;
					for (var j = 0; j < rbs.Length; j++)
					{
						if (rbs[j].isKinematic) continue;
						rbs[j].velocity = new Vector3(0, 0, 0);
						rbs[j].angularVelocity = new Vector3(0, 0, 0);
						rbs[j].AddForce(direction, ForceMode.VelocityChange);
					}
				}
				else
				{
					for (var j = 0; j < rbs.Length; j++)
					{
						rbs[j].AddForce(direction, ForceMode.VelocityChange);
					}
				}
			}
		}

		void Update()
		{
			if (LevelSerializer.IsDeserializing) return; //We don't run fixed time update while game is deserializing.

			if (!this.IsActive) return;
			this._time += Time.deltaTime;

			if (this._state == SteamVentState.InitialBurstBlowing)
			{
				if (this._time >= this.InitialBurst)
				{
					this._time = 0f;
					this.SetState(SteamVentState.Blowing);
				}
			}
			else
			{
				// Walks the running sum of intervals from index 0 until it passes _time, wrapping
				// the index. Even indices mean Blowing and odd ones Stopped. With {3, 3} and _time
				// 7.5 the sums go 3, 6, 9 and end at index 0, so the vent is blowing. With an odd
				// number of entries, the last even entry and entry 0 give two blowing phases back
				// to back.
				var t = 0;
				var ti = this.OnOffIntervals[t];
				while (this._time > ti)
				{
					t = (t + 1) % this.OnOffIntervals.Length;
					ti += this.OnOffIntervals[t];
				}
				this.SetState(t % 2 == 1 ? SteamVentState.Stopped : SteamVentState.Blowing);
			}

			if (this._state != SteamVentState.Stopped)
			{
				this.ApplySteamEffect();
			}
		}

		protected override bool DoTrigger(int triggerState, GameObject sender)
		{
			// Any non-zero trigger state activates the vent, and the trigger always reports
			// success.
			this.IsActive = triggerState == 0 ? false : true;
			return true;
		}

		protected void Resolve()
		{
			// Audio is started only if it is not already playing, because this runs every frame
			// the schedule is evaluated.
			if (!this.IsActive || this._state == SteamVentState.Stopped)
			{
				if (this.AudioSteamExhaust != null)
					this.AudioSteamExhaust.Stop();
				for (var i = 0; i < this._steam.Length; i++)
				{
					this._steam[i].enableEmission = false;
				}
			}
			else
			{
				if (this.AudioSteamExhaust != null && !this.AudioSteamExhaust.isPlaying)
					this.AudioSteamExhaust.Play();
				for (var i = 0; i < this._steam.Length; i++)
				{
					this._steam[i].enableEmission = true;
				}
			}
		}
	}	
}
