/*
 * Moves the character into an order-taking spot, keeps it there, and moves it out again, driven by
 * phase numbers from action data. Start moves with phase 0 and saves the current stealth mode.
 * Execute polls the action's IsMoving for the current phase: after getting in, it stops the walk
 * animation and waits; after getting out, it returns to idle and restores the saved stealth mode.
 * Clicks are ignored throughout.
 */
using UnityEngine;
using Assets.Scripts.Triggers;

public class SellerioGetOrders : SellerioState, ISellerioActionState
{
	protected enum SellerioGetOrdersState
	{
		GetIn,
		WaitingForOrders,
		GetOut
	}

	[SerializeThis]
	protected GetOrders getOrders;
	[SerializeThis]
	protected SellerioGetOrdersState state;
	[SerializeThis]
	protected bool oldStealth;
    [SerializeThis]
    protected int currentGetOrdersPhase;
	public int CurrentGetOrdersPhase {
		get { return currentGetOrdersPhase; }
		set { currentGetOrdersPhase = value; }
	}

	public SellerioGetOrders() : this(null) { }
	public SellerioGetOrders(Sellerio machine) : base(machine) {}

	public override bool IsFollowable {
		get { return false; }
	}

	public override void Start()
	{
		getOrders = (GetOrders)Machine.CurrentAction;
		state = SellerioGetOrdersState.GetIn;
		oldStealth = Machine.StealthMode;
		Machine.ActionEnabled = false;
		Machine.AnimMoving = true;

		getOrders.MoveSellerio(Machine, 0);
	}

	public override void Execute()
	{
		switch (state) {
		case SellerioGetOrdersState.GetIn:
			if (!getOrders.IsMoving(currentGetOrdersPhase)) {
				Machine.AnimMoving = false;
				state = SellerioGetOrdersState.WaitingForOrders;
			}
			break;
		// The character waits here until NewActionData brings a different phase.
		case SellerioGetOrdersState.WaitingForOrders:
			break;
		case SellerioGetOrdersState.GetOut:
			if (!getOrders.IsMoving(currentGetOrdersPhase)) {
				Machine.ChangeState(Machine.GetState<SellerioIdle>());
				Machine.StealthMode = oldStealth;
			}
			break;
		}
	}

	public override void Clicked(Vector3 pos) { }
	public override void DoubleClicked(Vector3 pos) { }

	#region ISellerioActionState implementation

	public void NewActionData(SellerioActionData data)
	{
		SellerioGetOrdersActionData getOrdersData = data as SellerioGetOrdersActionData;
		if (getOrdersData == null)
			return;

		int newGetOrdersPhase = getOrdersData.ActionPhase;
		if (newGetOrdersPhase != currentGetOrdersPhase) {
			currentGetOrdersPhase = newGetOrdersPhase;
			// Phase 0 means get in; any other value means get out. Example: phase 2 gives GetOut,
			// and a later phase 0 gives GetIn again. A repeat of the current phase is ignored.
			state = currentGetOrdersPhase == 0 ? SellerioGetOrdersState.GetIn : SellerioGetOrdersState.GetOut;

			Machine.ActionEnabled = false;
			Machine.AnimMoving = true;

			getOrders.MoveSellerio(Machine, newGetOrdersPhase);
		}
	}
	#endregion
}
