/*
 * Plays ButtonAudio and then hands the click to GUIButtonObject.Clicked. FloorSelectedEventArgs
 * carries a chosen Number.
 */
using System;
using UnityEngine;

public class GUIButtonNumbered : Assets.Scripts.Game.GUIButtonObject
{
	[SerializeField]
	protected int buttonNumber;
	public int ButtonNumber  { get { return buttonNumber; } set { buttonNumber = value; } }
	
	
	public override void Clicked()
	{	
		if (ButtonAudio != null)
			ButtonAudio.Play();
		base.Clicked();
	}
}

public class FloorSelectedEventArgs : EventArgs
{
	public int Number { get; set; }
}
