/*
 * GameAction that walks the active Sellerio through phases of child ScriptedMovement scripts. A
 * click on the child GUIButtonObject starts it with SellerioGetOrdersActionData(0), and
 * ExitGetOrders sends data 1. Both happen only while the action is enabled and a Sellerio is
 * active. Phase indices are positions in the GetComponentsInChildren result, in hierarchy order. A
 * BlockerTrigger sets IsBlocked on enter and clears it on exit.
 */
using Assets.Scripts.Game;
using UnityEngine;
using System;

public class GetOrders : GameAction
{
    private ScriptedMovement[] moveScripts;
    private GUIButtonObject _guiButtonObject;

    [SerializeField]
    private TriggerHelper BlockerTrigger;
    [SerializeThis]
    private bool isBlocked;

    #region Properties
    public bool IsBlocked
    {
        get { return isBlocked; }
    }

    #endregion

    #region Overrides

    protected override void Awake()
    {
        base.Awake();
        moveScripts = GetComponentsInChildren<ScriptedMovement>();

        _guiButtonObject = GetComponentInChildren<GUIButtonObject>();
        if (_guiButtonObject != null)
        {
            _guiButtonObject.OnClicked += GUIButtonObjectOnClicked;
        }

        if (BlockerTrigger != null)
        {
            BlockerTrigger.TriggerEnter += BlockerTrigger_TriggerEnter;
            BlockerTrigger.TriggerExit += BlockerTrigger_TriggerExit;
        }

        // The event subscriptions above are not saved state, so they run on every Awake; only the
        // initial values below are skipped when loading saved data.
        if (this.IsBeingDeserialized())
            return;
        ActionEnabled = true; 
        isBlocked = false; 
    }

    public override Vector3 GetActionPosition(Sellerio sellerio)
    {
        return sellerio.CachedTransform.position;
    }

    #endregion
    
    private void BlockerTrigger_TriggerEnter(TriggerHelper sender, Collider other)
    {
        isBlocked = true;
    }

    private void BlockerTrigger_TriggerExit(TriggerHelper sender, Collider other)
    {
        isBlocked = false;
    }

    #region Event Handlers

    private void GUIButtonObjectOnClicked(object sender, EventArgs eventArgs)
    {
        if(!ActionEnabled)
            return;
        if(Singleton<GameManager>.Instance.ActiveSellerio == null)
            return;
		// Only this action's own button, matched by reference, starts it.
		if(_guiButtonObject==sender)
        {
		    var data = new SellerioGetOrdersActionData(0);
		    Singleton<GameManager>.Instance.ActiveSellerio.DoAction(this, data);
		}
    }

    #endregion
    public void ExitGetOrders()
    {
        if (!ActionEnabled)
            return;

        if (Singleton<GameManager>.Instance.ActiveSellerio == null)
            return;
         var data = new SellerioGetOrdersActionData(1);
         Singleton<GameManager>.Instance.ActiveSellerio.DoAction(this, data);
    }

    public void MoveSellerio(Sellerio sellerio, int phase)
    {
        // Bad phases are handled differently by each method: MoveSellerio ignores them, IsMoving
        // returns false, and GetMovePhase throws.
        if (phase < 0 || phase >= moveScripts.Length || moveScripts[phase] == null) return;
        moveScripts[phase].Go(sellerio);
    }

    public bool IsMoving(int phase)   
    {
        if(phase < 0 || phase >= moveScripts.Length || moveScripts[phase] == null) return false;
        return moveScripts[phase].IsMoving;
    }

    public Vector3 GetMovePhase(int phase)
    {
        if (phase < 0 || phase >= moveScripts.Length || moveScripts[phase] == null)
            throw new IndexOutOfRangeException();
        // The last waypoint of a phase is where the Sellerio ends up after that phase.
        return moveScripts[phase].GetLastWaypoint();
    }
}
