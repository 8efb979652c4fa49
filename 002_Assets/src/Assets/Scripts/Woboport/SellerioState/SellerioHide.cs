/*
 * Puts the character in a numbered hiding spot and captures input for the hide action while
 * hidden. Each frame, Execute turns the action, front, back, left and right controls into spot
 * clicks, then advances four stages. Hiding waits for arrival, Hidden keeps the spot's dummy
 * hidden, ChangingSpot waits for a direct move to another spot, and Unhiding waits to leave before
 * going idle or moving to a clicked point. NewActionData takes a spot number: the current spot
 * unhides, and another spot moves there. The stealth mode saved at Start is restored on leaving.
 */
using UnityEngine;

public class SellerioHide : SellerioState, ISellerioActionState
{
	protected enum SellerioHideState
	{
		Hiding,
		Hidden,
		ChangingSpot,
		Unhiding
	}
	
	[SerializeThis]
	protected HideAction hideAction;
	[SerializeThis]
	protected SellerioHideState state;
	/// <summary>
	/// This is the point clicked while hidden. The character heads there after unhiding if a path
	/// was found; null means it goes idle instead.
	/// </summary>
	[SerializeThis]
	protected Vector3? clickedPos;
	[SerializeThis]
	protected bool oldStealth;
    [SerializeThis]
    protected int currentHideSpot;
	public int CurrentHideSpot {
		get { return currentHideSpot; }
		set { currentHideSpot = value; }
	}
	
	public SellerioHide() : this(null) {}
	public SellerioHide(Sellerio machine) : base(machine) {}

	public override bool IsFollowable {
		get { return false; }
	}

	public override void Start()
	{
		clickedPos = null;
		hideAction = (HideAction)Machine.CurrentAction;
		state = SellerioHideState.Hiding;
		oldStealth = Machine.StealthMode;
		Machine.ActionEnabled = false;
		Machine.AnimMoving = true;
		hideAction.Hide(Machine, currentHideSpot);
		GameManager.Instance.CaptureInput(hideAction);
	}

	/// <summary>
	/// Runs on the first arrival and after each spot change. Crouch turns stealth on and faces 180
	/// degrees. Wall types set the wall animation and face 90 for WallLeft, 270 for WallRight, and
	/// 180 otherwise.
	/// </summary>
	private void HandleHidingSpotReach()
	{
		hideAction.ShowDummy(currentHideSpot, false);
		hideAction.HideMarker();
		Machine.AnimMoving = false;
		
		HidingSpot.HidingType type = hideAction.GetHidingType(currentHideSpot);
		if (type == HidingSpot.HidingType.Crouch) {
			Machine.StealthMode = true;
			Machine.Rotation.RotateTo(180, RotationType.ShortestPath);
		} else {
			Machine.AnimStealthWall = true;
			if (type == HidingSpot.HidingType.WallLeft) {
				Machine.Rotation.RotateTo(90, RotationType.ShortestPath);
			} else if (type == HidingSpot.HidingType.WallRight) {
				Machine.Rotation.RotateTo(270, RotationType.ShortestPath);
			} else {
				Machine.Rotation.RotateTo(180, RotationType.ShortestPath);
			}
		}
		
		state = SellerioHideState.Hidden;
	}
	
	public override void Execute()
	{
		if (GameManager.Instance.GetCapturedInput(false) == hideAction) {
			// Action always picks the current spot. Back counts only when z is below 0, and front
			// only when z is above 0. Left and right pass the index minus or plus one to
			// SpotClicked as it is.
			if (GameManager.Instance.Controls.Action() ||
			    (GameManager.Instance.Controls.BackAction() && Machine.CachedTransform.position.z < 0) ||
                (GameManager.Instance.Controls.FrontAction() && Machine.CachedTransform.position.z > 0)
			) {
				hideAction.SpotClicked(currentHideSpot);
			} else if (GameManager.Instance.Controls.Left()) {
				hideAction.SpotClicked(currentHideSpot - 1);
			} else if (GameManager.Instance.Controls.Right()) {
				hideAction.SpotClicked(currentHideSpot + 1);
			}
		}
		
		switch (state) {
		case SellerioHideState.Hiding:
			if (!hideAction.IsMoving(currentHideSpot)) {
				HandleHidingSpotReach();
			}

			break;
		case SellerioHideState.Hidden:
			// Hides the spot's dummy again on every frame while hidden.
			hideAction.ShowDummy(currentHideSpot, false);
			break;
		case SellerioHideState.ChangingSpot:
			if (Machine.Movement.State == MovementState.Stopped) {
				// Restores Manhattan movement, which NewActionData switched to Direct for the spot
				// change.
				Machine.Movement.MovementType = CharacterMovementType.Manhattan;
				HandleHidingSpotReach();
			}
			break;
		case SellerioHideState.Unhiding:
			if (!hideAction.IsMoving(currentHideSpot)) {
				hideAction.ShowDummy(currentHideSpot, true);
				Machine.StealthMode = oldStealth;
				// MoveOnClick plans a route to the stored click. If that works, the move state
				// takes over; otherwise the character idles.
				if (clickedPos.HasValue && MoveOnClick(clickedPos.Value)) {
					Machine.ChangeState(Machine.GetState<SellerioMove>());
				} else {
					Machine.ChangeState(Machine.GetState<SellerioIdle>());
				}
			}
			break;
		}
	}
	
	public override void Stop()
    {
        GameManager.Instance.ReleaseInput();
    }
    
    public override void Clicked(Vector3 pos)
    {
        // During a spot change, clicks are neither recorded nor allowed to unhide.
        if (state != SellerioHideState.ChangingSpot) {
            PathResult result = PrepareMovePath(pos, hideAction.GetWaypoint(currentHideSpot));
        	// A click is kept as a destination only when a path is found; otherwise the earlier
        	// destination is cleared.
        	if (result.Path != null) {
        		clickedPos = pos;
        	} else {
        		clickedPos = null;
        	}
        }
        
        if (state == SellerioHideState.Hiding || state == SellerioHideState.Hidden) {
            Unhide();
        }
    }
    
    public override void DoubleClicked(Vector3 pos)
    {
    	Clicked(pos);
    }

    protected void Unhide()
    {
    	// Unhiding only starts from Hiding or Hidden, and never while the hide action reports it
    	// is blocked.
    	if (state != SellerioHideState.Hiding && state != SellerioHideState.Hidden)
    		return;
    	
    	if (hideAction.IsBlocked)
    		return;
    	
    	// With no clicked destination, the movement marker goes to the spot's waypoint.
    	if (!clickedPos.HasValue) {
            SetMovementMarker(hideAction.GetWaypoint(currentHideSpot));
        }
        
        Machine.AnimStealthWall = false;
        Machine.AnimMoving = true;
        hideAction.Unhide(Machine, currentHideSpot);
        state = SellerioHideState.Unhiding;
    }

    #region ISellerioActionState implementation

    public void NewActionData(SellerioActionData data)
	{
		SellerioHideActionData hidingData = data as SellerioHideActionData;
		if (hidingData == null)
			return;
		
		int newHidingSpot = hidingData.HidingSpot;
		// Example: hidden at spot 2 with data for spot 3, the character moves directly to 3, the
		// dummy at 2 is shown, the marker moves to 3, and currentHideSpot becomes 3 before arrival
		// so the arrival step hides the correct dummy. A different spot is ignored while still
		// Hiding or Unhiding.
		if (newHidingSpot == currentHideSpot) {
			if (state == SellerioHideState.Hiding || state == SellerioHideState.Hidden) {
				Unhide();
			}
		} else if (state == SellerioHideState.Hidden || state == SellerioHideState.ChangingSpot) {
			Vector3 newSpot = hideAction.GetHidingSpot(newHidingSpot);
			
			state = SellerioHideState.ChangingSpot;
			Machine.StealthMode = false;
			Machine.AnimStealthWall = false;
			Machine.AnimMoving = true;
			Machine.Movement.MovementType = CharacterMovementType.Direct;
			Machine.Movement.MoveTo(newSpot, RotationType.Through180, true);
			hideAction.ShowDummy(currentHideSpot, true);
			hideAction.DisplayMarker(newHidingSpot);
			currentHideSpot = newHidingSpot;
		}
	}
	#endregion
}
