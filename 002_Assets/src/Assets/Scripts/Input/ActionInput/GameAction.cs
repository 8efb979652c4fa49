/*
 * Base for interactable actions. It finds an optional child named QuadMarker and shows or hides it
 * as a marker, tracking whether the marker is shown. It also enables or disables a GUIButton among
 * its children, inactive ones included, for a given Sellerio.
 */
using UnityEngine;

public abstract class GameAction : GameBaseBehaviour
{
	protected GameObject actionMarker;
	protected bool markerDisplayed;
    
	[SerializeThis]
    protected bool actionEnabled;

	public virtual bool ActionEnabled
    {
		get { return actionEnabled; }
        set { actionEnabled = value; }
	}

    public virtual bool MoveToActionInStealth { get { return false; } }

	protected override void Awake()
    {
        base.Awake ();
        
		{ //Find marker by name
			Transform marker = FindChildRecursive("QuadMarker");
			if (marker != null)
				actionMarker = marker.gameObject;
		}
        

		// When a saved level is being restored, ActionEnabled and marker visibility are not reset
		// to defaults, so the steps below are skipped.
		if (this.IsBeingDeserialized ())
			return;
        
		ActionEnabled = true;
		HideMarker();
	}
    
	protected virtual void OnDeserialized()
    {
		// After loading, the marker is hidden again if it was not shown; a shown marker is left as
		// it is.
		if (!markerDisplayed)
			HideMarker();
	}

	public virtual void DisplayMarker(SellerioActionData data)
    {
		markerDisplayed = true;
		if (actionMarker != null)
			actionMarker.SetActive(true);
	}
    
	public virtual void HideMarker()
    {
        markerDisplayed = false;

        if (actionMarker != null)
            actionMarker.SetActive(false);
	}

	public virtual Vector3 GetActionPosition(Sellerio sellerio)
    {
		return CachedTransform.position.SetZ(0);
	}
	
	public virtual void DoAction()
    {
	}
	
	public virtual void InvokeGUI(Sellerio sellerio)
    {
		var button = GetComponentInChildren<Assets.Scripts.Game.GUIButton>(true);
		if (button != null)
			button.Enable(sellerio, this);
	}
	
	public virtual void DismissGUI()
    {
		var button = GetComponentInChildren<Assets.Scripts.Game.GUIButton>(true);
		if (button != null)
			button.Disable();
	}
}
