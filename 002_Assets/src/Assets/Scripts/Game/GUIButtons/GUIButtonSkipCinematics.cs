/*
 * Skips the running cinematic either on a tap or when the Cancel control fires. It plays the click
 * sound, tells the camera to skip, and then announces the skip with a CinematicCancelledEvent.
 */
using Assets.Scripts.Events;
using UnityEngine;

public class GUIButtonSkipCinematics : Assets.Scripts.Game.GUIButton
{
	public CinematicsCamera CinematicsCamera;
	
	private AudioSource _audioClick;

	protected override void Awake()
	{
		base.Awake();
		
		if (!Singleton<GameManager>.Instance.AllowGUI)
		{
			// The button is moved far off screen rather than deactivated, so Update keeps polling
			// Cancel while it is hidden.
			gameObject.transform.position = new Vector3(0, -10000, 0);
		}
		_audioClick = gameObject.GetComponent<AudioSource>();
	}
	
	protected override void Start()
	{
	}
	
	private void Update()
	{
		if (Singleton<GameManager>.Instance.Controls.Cancel())
			Clicked();
	}
	
	public override void Clicked()
	{
		_audioClick.Play();
		
		CinematicsCamera.SkipCinematics();
		
		EventManager.FireEvent(new CinematicCancelledEvent(this));
	}
}
