/*
 * A menu button that acts only after Enable has handed it a callback. A click plays the optional
 * sound and starts feedback: the button shows the highlight colour, drops back to MENU_COLOR once
 * feedbackTime reaches 0.1, and runs the callback at 0.2, so the action follows the flash rather
 * than the tap.
 */
using System;
using UnityEngine;

public class GUIButtonMenuItem : Assets.Scripts.Game.GUIButton
{
	public Color MENU_COLOR = new Color32(0x98, 0xd5, 0xd6, 0xff);
	public Color MENU_COLOR_DISABLED = new Color32(0x20, 0x20, 0x20, 0xff);
	public Color MENU_COLOR_HIGHLIGHTED = new Color32(0xff, 0xff, 0xff, 0xff);

	public AudioSource AudioClick;
	protected bool highlighted = false;
	
	private bool _isEnabled = true;
	
	public bool IsEnabled { get { return _isEnabled; } }
	
	/// <summary>
	/// Empty override, so the base class Start does not run for menu items.
	/// </summary>
	protected override void Start()
	{
	}
	
	public void Enable(System.Action<object, EventArgs> callback)
	{
		_callback = callback;
		renderer.material.color = MENU_COLOR;
		_isEnabled = true;
	}
	
	public void Disable()
	{
		renderer.material.color = MENU_COLOR_DISABLED;
		_isEnabled = false;
	}
	
	public override void Clicked()
	{
		if (_isEnabled && _callback != null)
		{
			if(AudioClick != null)
			{
				AudioClick.Play();
			}
			StartFeedback();
		}
	}
	

	protected override void InitializeFeedback()
	{
		renderer.material.color = MENU_COLOR_HIGHLIGHTED;
		highlighted = true;
	}
	
	/// <summary>
	/// The highlighted flag makes the revert to MENU_COLOR happen only once, on the first update at
	/// or after 0.1.
	/// </summary>
	protected override void UpdateFeedback()
	{
		if (feedbackTime >= 0.2f) {
			EndFeedback();
			_callback(this, null);
		} 
		else
		if (feedbackTime >= 0.1f && highlighted)
		{
			renderer.material.color = MENU_COLOR;
			highlighted = false;
		}
	}
	
	#region button highlighting
	
	/// <summary>
	/// A disabled item ignores highlight requests and keeps MENU_COLOR_DISABLED.
	/// </summary>
	public void Highlight(bool state)
	{
		if (!_isEnabled)
			return;

		renderer.material.color = state ? MENU_COLOR_HIGHLIGHTED : MENU_COLOR;
	}
	
	#endregion
}
