/*
 * Plays an optional click sound and opens the configured Url through Application.OpenURL.
 */
using UnityEngine;

public class GUIButtonUrl : GameBaseBehaviour
{
	public AudioSource AudioClick;
	public string Url = "http://www.studio.example";
	
	private void Start()
	{
	}
	
	public void Clicked()
	{
		if(AudioClick != null)
		{
			AudioClick.Play();
		}
		Application.OpenURL(Url);
	}
}
