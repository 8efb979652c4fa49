/*
 * A button that plays a click and fires a PagerMessageEvent, and shows or hides itself when a
 * ChangeGUIVisibilityEvent arrives.
 */
using Assets.Scripts.Events;
using UnityEngine;

namespace Assets.Scripts.Game
{
	public class GUIButtonInvokeObjective : GUIButton
	{
		
		public AudioSource AudioClick;
		
		protected override void Start()
		{
		}
		
		protected override void Awake()
		{
			base.Awake();
			
			// This is registered in Awake and removed only in OnDestroy. The handler therefore
			// keeps running while the object is inactive and can switch it back on.
			EventManager.Register<ChangeGUIVisibilityEvent>(ChangeGUIVisibilityEventHandler);
		}
		
		private void OnDestroy()
		{
			EventManager.Unregister<ChangeGUIVisibilityEvent>(ChangeGUIVisibilityEventHandler);
		}
		
		private void ChangeGUIVisibilityEventHandler(ChangeGUIVisibilityEvent data)
		{
			// Deactivate GUI roots
			gameObject.SetActive(data.IsGUIEnabled);
		}

		
		public override void Clicked()
		{
			AudioClick.Play();
			EventManager.FireEvent(new PagerMessageEvent(this));
		}
	}
}
