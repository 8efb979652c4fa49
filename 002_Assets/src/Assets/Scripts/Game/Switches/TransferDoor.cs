/*
 * Runs a clickable floor-transfer action whose ActiveObject children all follow ActionEnabled. The
 * overridden setter refreshes them on every change, and OnDeserialized refreshes them after a
 * restore. When the action is enabled, a click passes it to the active Sellerio. The door, target
 * door, level-exit, one-time and hide-offset settings are only exposed read-only here.
 */
using UnityEngine;
using System;
using Assets.Scripts.Game;

/// <summary>
/// Gameplay switch/elevator door class for all floor transfers.
/// </summary>
public class TransferDoor : GameAction 
{	
    private GUIButtonObject guiButton;
    private ActiveObject[] activeObjects;
    private IDoor door;
    
    public IDoor Door
    {
        get { return door; }
        private set { door = value; }
    }
    
    [SerializeField]
    private float hideOffset;
    public float HideOffset { get { return hideOffset; } }
    
    [SerializeField]
    private bool isLevelExit;
    public bool IsLevelExit { get { return isLevelExit; } }
    
    [SerializeField]
    private TransferDoor targetDoor;
    public TransferDoor TargetDoor { get { return targetDoor; } }
    
    [SerializeField]
    private bool oneTimeUse;
    public bool OneTimeUse { get { return oneTimeUse; } }
        
    [SerializeField]
    private bool enabledFromStart = true;

    public override bool ActionEnabled
    {
	get { return base.ActionEnabled; }
	set { 
	    base.ActionEnabled = value; 
	    UpdateActiveObjects();
	}
    }

    protected override void Awake()
    {
	base.Awake();
	door = GetInterfaceComponent<IDoor>();
	guiButton = GetComponentInChildren<GUIButtonObject>();
	activeObjects = GetComponentsInChildren<ActiveObject>();
    }

    protected override void OnDeserialized()
    {
	base.OnDeserialized();
	UpdateActiveObjects();
    }

    protected void UpdateActiveObjects()
    {
	// Skips the refresh while Awake has not yet collected the children.
	if (activeObjects == null) return;
	for (var i = 0; i < activeObjects.Length; i++)
	    if (ActionEnabled)
		activeObjects[i].TurnOn(); 
	    else activeObjects[i].TurnOff();
    }

    void Start()
    {
        // Subscribes before the deserialization check so that restored objects still respond to
        // clicks.
        guiButton.OnClicked += guiButton_OnClicked;

        if(this.IsBeingDeserialized()) return;

	// Skipped on restore, where ActionEnabled is not reset from enabledFromStart.
	ActionEnabled = enabledFromStart;
    }

    void guiButton_OnClicked(object sender, EventArgs e)
    {
	if (ActionEnabled)
	{
	    if(Singleton<GameManager>.Instance.ActiveSellerio == null) return;
	    Singleton<GameManager>.Instance.ActiveSellerio.DoAction(this, null);
	}
    }
}
