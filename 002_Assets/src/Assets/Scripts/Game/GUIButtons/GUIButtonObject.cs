/*
 * Base for tappable 3D GUI buttons: a tap or double tap becomes Clicked. When the button is
 * enabled, Clicked notifies the OnClicked subscribers and then plays ButtonAudio; with no
 * subscribers, no sound plays.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Game
{
	public class GUIButtonObject : Gui3Object
	{
		[SerializeThis]
		private bool _isEnabled = true;
		
		public delegate void ClickedEventHandler(object sender, EventArgs e);
		public event ClickedEventHandler OnClicked;
		public AudioSource ButtonAudio;
		
		public override void HandleInput(Gesture gesture)
		{
			if (gesture.Type == GestureType.Tap || gesture.Type == GestureType.DoubleTap)
			{
				Clicked();
			}
		}
		
		/// <summary>
		/// Only flips the click gate; the GameObject itself stays active.
		/// </summary>
		public void SetActive(bool active)
		{
			_isEnabled = active;
		}
		
		public virtual void Clicked()
		{
			if (!_isEnabled) return;
			
			if (OnClicked != null)
			{
				OnClicked(this, null);
				
				if(ButtonAudio != null)
					ButtonAudio.Play();
			}
		}
	}
}
