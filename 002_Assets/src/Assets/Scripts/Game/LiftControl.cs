/*
 * Makes a lift call button that works once. Clicking the button asks the active Sellerio to
 * perform this action. The Sellerio then calls DoAction, which triggers the lift, turns off its
 * active object and marks the button as used. The used flag is serialized, and on load it turns
 * the lift's active object off again.
 */
using System;
using UnityEngine;
using Assets.Scripts.Game;

public class LiftControl : GameAction
{
	private Lift lift;

	private GUIButtonObject _guiButtonObject;

	[SerializeThis]
	public bool ButtonDisabled;

	private GameObject _movementMarker;

	private ParticleSystem _movementParticleSystem;

	protected override void Awake()
	{
		base.Awake();
		// The Lift must be on the parent transform, because DoAction and OnDeserialized use it
		// without a null check.
		lift = CachedTransform.parent.GetComponent<Lift>();
		_guiButtonObject = GetComponentInChildren<GUIButtonObject>();
		_guiButtonObject.OnClicked += GUIButtonObjectOnOnClicked;
		// The marker is looked up by name across the whole scene. If it is missing, the particle
		// stop below is skipped.
		_movementMarker = GameObject.Find("MovementMarker");
		if (_movementMarker != null)
		{
			_movementParticleSystem = _movementMarker.gameObject.GetComponentInChildren<ParticleSystem>();
		}
		if (!this.IsBeingDeserialized())
		{
			ButtonDisabled = false;
		}
	}

	protected override void OnDeserialized()
	{
		base.OnDeserialized();
		if (ButtonDisabled)
		{
			lift.ActiveObject.TurnOff();
		}
	}

	private void GUIButtonObjectOnOnClicked(object sender, EventArgs eventArgs)
	{
		// A used button, a disabled action or no active Sellerio all make the click do nothing.
		if (ButtonDisabled || !ActionEnabled)
		{
			return;
		}
		if (Singleton<GameManager>.Instance.ActiveSellerio == null)
		{
			return;
		}
		Singleton<GameManager>.Instance.ActiveSellerio.DoAction(this);
		if (_movementParticleSystem != null)
		{
			_movementParticleSystem.Stop();
		}
	}

	public override void DoAction()
	{
		lift.Trigger(0);
		lift.ActiveObject.TurnOff();
		ButtonDisabled = true;
	}
}
