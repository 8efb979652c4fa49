/*
 * Toggles music mute through MusicManager on click, and shows or hides itself when a
 * ChangeGUIVisibilityEvent arrives.
 */
using Assets.Scripts.Events;
using UnityEngine;

public class GUIButtonUnMute : Assets.Scripts.Game.GUIButton
{
	public Material MaterialMuted;
	public Material MaterialUnmuted;
	public AudioSource AudioClick;
	
	private MeshRenderer _icon;
	
	protected override void Awake()
	{
		base.Awake();
        // A child named "Icon" must exist somewhere below this object, because the result is used
        // without a check.
        _icon = FindChildRecursive("Icon").GetComponent<MeshRenderer>();
		
		// This is registered in Awake and removed in OnDestroy, so the handler still runs while
		// the object is inactive and can reactivate it.
		EventManager.Register<ChangeGUIVisibilityEvent>(ChangeGUIVisibilityEventHandler);
	}
	
	protected override void Start()
	{
	}
	
	private void OnDestroy()
	{
		EventManager.Unregister<ChangeGUIVisibilityEvent>(ChangeGUIVisibilityEventHandler);
	}
	
	private void ChangeGUIVisibilityEventHandler(ChangeGUIVisibilityEvent data)
	{
		// Deactivate GUI objects
		if(data.IsGUIEnabled)
		{
			gameObject.SetActive(true);
		} else {
			gameObject.SetActive(false);
		}
	}
	
	public override void Clicked()
	{
		AudioClick.Play();
		
		Singleton<MusicManager>.Instance.MuteSwitch();
	}
}
