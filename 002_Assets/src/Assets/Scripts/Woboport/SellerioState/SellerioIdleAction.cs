/*
 * Raises the idle-action animation flag and keeps SellerioIdle's click and drag handling. Its
 * empty Execute means no timer runs, and Stop clears the flag.
 */
using UnityEngine;

public class SellerioIdleAction : SellerioIdle
{
	public SellerioIdleAction() : this(null) { }
	public SellerioIdleAction(Sellerio machine) : base(machine) {}

	public override void Start()
	{
		Machine.AnimIdleAction = true;
	}

	public override void Execute()
	{
	}

	public override void Stop()
	{
		Machine.AnimIdleAction = false;
	}
}
