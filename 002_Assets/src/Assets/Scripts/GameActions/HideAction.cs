/*
 * GameAction that moves the active Sellerio into one of several hiding spots. Each child
 * ScriptedMovement is one spot, and spots are sorted by ascending world X. Per spot it caches a
 * marker, a HidingSpot type, a SellerioDummy and a click button in parallel arrays indexed by
 * spot. A click passes SellerioHideActionData with the spot index to the active Sellerio. Hide,
 * Unhide, IsMoving and the waypoint getters then act on that spot's script. Enabled state and the
 * shown marker are restored in OnDeserialized.
 */
using Assets.Scripts.Game;
using UnityEngine;
using System;

public class HideAction : GameAction, IEnableable
{
    private ScriptedMovement[] moveScripts;
    private SellerioDummy[] _sellerioDummies;
    private GUIButtonObject[] _guiButtonObjects;

    /// <summary>
    /// One QuadMarker object per spot, with the same index as moveScripts; at most one is active.
    /// </summary>
    protected GameObject[] spotMarkers;
    protected HidingSpot[] hidingSpots;
    /// <summary>
    /// Index of the active marker, or -1 for none; saved so that OnDeserialized can show it again.
    /// </summary>
    [SerializeThis]
    protected int shownMarker;

    private GameObject _movementMarker;
    private ParticleSystem _movementParticleSystem;

    [SerializeField]
    private TriggerHelper BlockerTrigger;
    [SerializeThis]
    private bool isBlocked;
    /// <summary>
    /// Sets the initial IsEnabled on a fresh start only; loading saved data keeps the saved state
    /// instead.
    /// </summary>
    public bool EnabledFromStart = true;

    #region IEnableable

    public bool IsEnabled
    {
        get { return ActionEnabled; }
        set
        {
            // Also shows or hides every spot button, so a disabled action leaves nothing to click.
            ActionEnabled = value;
            for (int i = 0; i < _guiButtonObjects.Length; i++)
            {
                if (_guiButtonObjects[i] != null)
                    _guiButtonObjects[i].gameObject.SetActive(ActionEnabled);
            }
        }
    }

    #endregion

    #region Properties

    public bool IsBlocked
    {
        get { return isBlocked; }
    }

    #endregion

    private int CompareByX(GameBaseBehaviour a, GameBaseBehaviour b)
    {
        // Ascending world X: spots at x = 3, -1, 5 get indices 1, 0, 2.
        return a.CachedTransform.position.x.CompareTo(b.CachedTransform.position.x);
    }

    protected override void Awake()
    {
        moveScripts = GetComponentsInChildren<ScriptedMovement>();
        Array.Sort(moveScripts, CompareByX);
        spotMarkers = new GameObject[moveScripts.Length];
        hidingSpots = new HidingSpot[moveScripts.Length];
        for (int i = 0; i < moveScripts.Length; i++)
        {
            // Each spot needs a child named QuadMarker; without one, FindChild yields null and
            // reading gameObject throws.
            spotMarkers[i] = moveScripts[i].CachedTransform.FindChild("QuadMarker").gameObject;
            hidingSpots[i] = moveScripts[i].GetComponent<HidingSpot>();
        }
        base.Awake();


        _guiButtonObjects = new GUIButtonObject[moveScripts.Length];
        _sellerioDummies = new SellerioDummy[moveScripts.Length];

        for (int i = 0; i < moveScripts.Length; i++)
        {
            _sellerioDummies[i] = moveScripts[i].GetComponentInChildren<SellerioDummy>();
            _guiButtonObjects[i] = moveScripts[i].GetComponentInChildren<GUIButtonObject>();
            if (_guiButtonObjects[i] != null)
            {
                _guiButtonObjects[i].OnClicked += GUIButtonObjectOnClicked;
            }
        }

        // Scene-wide lookup by name; if no MovementMarker is found, clicks simply skip stopping
        // its particles.
        _movementMarker = GameObject.Find("MovementMarker");
        if(_movementMarker!=null)
        {
            _movementParticleSystem = _movementMarker.gameObject.GetComponentInChildren<ParticleSystem>();
        }
        if (BlockerTrigger != null)
        {
            BlockerTrigger.TriggerEnter += BlockerTrigger_TriggerEnter;
            BlockerTrigger.TriggerExit += BlockerTrigger_TriggerExit;
        }

        if (this.IsBeingDeserialized())
            return;
        //Initialize the values here so we don't overwrite deserialized values
        IsEnabled = EnabledFromStart;
        isBlocked = false;
        // A fresh start shows no marker.
        shownMarker = -1;
    }

    protected override void OnDeserialized()
    {
        // Reapplies the restored ActionEnabled through the setter so the spot buttons' visibility
        // matches it.
        IsEnabled = ActionEnabled;
        // Copied first because HideMarker resets shownMarker to -1; the saved marker is then shown
        // again.
        int marker = shownMarker;
        HideMarker();
        if (marker >= 0)
            DisplayMarker(marker);
    }

    public override void HideMarker()
    {
        for (int i = 0; i < spotMarkers.Length; ++i)
            spotMarkers[i].SetActive(false);
        shownMarker = -1;
    }

    public override void DisplayMarker(SellerioActionData data)
    {
        // Throws InvalidCastException if data is not SellerioHideActionData.
        DisplayMarker(((SellerioHideActionData)data).HidingSpot);
    }
    /// <summary>
    /// Activates only marker idx. With 3 markers and idx 1, marker 1 shows and shownMarker becomes
    /// 1. An out-of-range idx hides all markers and leaves shownMarker at -1.
    /// </summary>
    public void DisplayMarker(int idx)
    {
        shownMarker = -1;
        for (int i = 0; i < spotMarkers.Length; ++i)
        {
            spotMarkers[i].SetActive(i == idx);
            if (i == idx)
                shownMarker = idx;
        }
    }


    private void BlockerTrigger_TriggerEnter(TriggerHelper sender, Collider other)
    {
        isBlocked = true;
    }

    private void BlockerTrigger_TriggerExit(TriggerHelper sender, Collider other)
    {
        isBlocked = false;
    }

    public override Vector3 GetActionPosition(Sellerio sellerio)
    {
        // Approach point: the first waypoint of the chosen spot when the current data is valid
        // hide data, otherwise the Sellerio's current position.
        SellerioHideActionData data = sellerio.CurrentActionData as SellerioHideActionData;
        if (data != null)
        {
            int spot = data.HidingSpot;
            if (spot >= 0 && spot < moveScripts.Length)
            {
                return moveScripts[spot].GetFirstWaypoint();
            }
        }
        return sellerio.CachedTransform.position;
    }
    #region Event Handlers

    private void GUIButtonObjectOnClicked(object sender, EventArgs eventArgs)
    {
        if (!ActionEnabled)
            return;
        
        if (Singleton<GameManager>.Instance.ActiveSellerio == null)
            return;

        // The clicked button's index becomes the spot index passed in SellerioHideActionData.
        for(int i = 0; i < _guiButtonObjects.Length; i++)
        {
            if (_guiButtonObjects[i] == sender)
            {
                var data = new SellerioHideActionData(i);
                Singleton<GameManager>.Instance.ActiveSellerio.DoAction(this, data);
                // Stops the scene's movement marker effect once a spot is chosen.
                if(_movementParticleSystem!=null)
                    _movementParticleSystem.Stop();
                break;
            }
        }
    }

    #endregion

    public void ShowDummy(int spot, bool show)
    {
        if (spot >= 0 && spot < _sellerioDummies.Length && _sellerioDummies[spot] != null)
        {
            _sellerioDummies[spot].gameObject.SetActive(show);
        }
    }

    public void Hide(Sellerio sellerio, int spot)
    {
        if (spot < 0 || spot >= moveScripts.Length || moveScripts[spot] == null) return;
        moveScripts[spot].Go(sellerio);
    }

    public void Unhide(Sellerio sellerio, int spot)
    {
        if (spot < 0 || spot >= moveScripts.Length || moveScripts[spot] == null) return;
        // Calls GoBack on the same spot script that Hide starts with Go.
        moveScripts[spot].GoBack(sellerio);
    }

    public bool IsMoving(int spot)
    {
        if (spot < 0 || spot >= moveScripts.Length || moveScripts[spot] == null) return false;
        return moveScripts[spot].IsMoving;
    }

    /// <summary>
    /// GetHidingSpot gives the spot's last waypoint and GetWaypoint its first; unlike the other
    /// spot methods, both throw on a bad index.
    /// </summary>
    public Vector3 GetHidingSpot(int spot)
    {
        if (spot < 0 || spot >= moveScripts.Length || moveScripts[spot] == null)
            throw new IndexOutOfRangeException();
        return moveScripts[spot].GetLastWaypoint();
    }

    public Vector3 GetWaypoint(int spot)
    {
        if (spot < 0 || spot >= moveScripts.Length || moveScripts[spot] == null)
            throw new IndexOutOfRangeException();
        return moveScripts[spot].GetFirstWaypoint();
    }

    //For other scripts that cannot send a GUIButtonObject
    public void SpotClicked(int spot)
    {
        // Passes the spot's own button as sender so the handler's reference search resolves to the
        // same index, with the same checks as a real click.
        if (spot < 0 || spot >= _guiButtonObjects.Length) return;
        GUIButtonObjectOnClicked(_guiButtonObjects[spot], null);
    }
    public HidingSpot.HidingType GetHidingType(int spot)
    {
        // Spots without a HidingSpot component count as Crouch.
        if (spot < 0 || spot >= hidingSpots.Length || hidingSpots[spot] == null)
            return HidingSpot.HidingType.Crouch;
        return hidingSpots[spot].HideType;
    }
}
