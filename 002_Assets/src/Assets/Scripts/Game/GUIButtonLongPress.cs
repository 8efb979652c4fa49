/*
 * Tints the button grey while a touch is held and raises ButtonHeld on every frame until the touch
 * ends. HandleInput sets the _pressed flag that Update polls, and TouchEnd clears it and restores
 * the idle colour. Clicked raises the event once.
 */
using System;
using Assets.Scripts.Events;
using UnityEngine;

public class GUIButtonLongPress : Gui3Object
{
	
	private bool _pressed;
	
	public event EventHandler ButtonHeld;
	
	protected override void Awake()
	{
		var color = new Color32(248, 156, 29, 255);
		renderer.material.SetColor("_Color", color);
	}
	
	public override void HandleInput(Gesture gesture)
	{
		if (gesture.Type == GestureType.TouchBegin)
		{
			renderer.material.SetColor("_Color", Color.gray);
			_pressed = true;
		}
		else if (gesture.Type == GestureType.TouchEnd)
		{
			var color = new Color32(248, 156, 29, 255);
			renderer.material.SetColor("_Color", color);
			
			_pressed = false;
		}
	}
	
	public void Clicked()
	{
		ButtonHeld(this, null);
	}
	
	private void Update()
	{
		if (_pressed)
		{
			ButtonHeld(this, null);
		}
	}
}
