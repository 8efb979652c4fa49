/*
 * Plays an optional click, starts the base button feedback, and at once asks GameManager to load
 * level 1.
 */
using Assets.Scripts.Events;
using UnityEngine;

public class GUIButtonVisitGameStore : Assets.Scripts.Game.GUIButton
{
	
	public AudioSource AudioClick;
	
	protected override void Start()
	{
	}
	
	public override void Clicked()
	{
		if(AudioClick != null)
		{
			AudioClick.Play();
		}
		StartFeedback();
		
		Singleton<GameManager>.Instance.LoadLevel(1, true);
	}
}
