/*
 * Checkpoint action: StartAction faces rotation 180, hooks the scanner's ScanComplete and starts
 * the scan; DoAction waits for that event, then stops the action and saves the game.
 */
using System;
using UnityEngine;

public class SellerioSaveCheckpoint : SellerioActionWithMove
{
	[SerializeThis]
	protected FullbodyScanner scanner;
	[SerializeThis]
	protected bool scanComplete;

	public SellerioSaveCheckpoint() : this(null) { }
	public SellerioSaveCheckpoint(Sellerio machine) : base(machine) { }

	protected override void StartAction()
	{
		scanner = (FullbodyScanner)Machine.CurrentAction;
		scanComplete = false;
		Machine.AnimMoving = false;
		Machine.Rotation.RotateTo(180, RotationType.ShortestPath);
		// Hooked before the scan starts, so an event raised during scanner.DoAction is caught;
		// both the handler and Stop unhook it.
		scanner.ScanComplete += ScannerScanComplete;
		scanner.DoAction();
	}

	protected override void DoAction()
	{
		if (!scanComplete)
			return;

		StopAction();
		GameManager.Instance.SaveGame();
	}

	public override void Stop()
	{
		if (scanner != null)
			scanner.ScanComplete -= ScannerScanComplete;
		base.Stop();
	}

	private void ScannerScanComplete(object sender, EventArgs e)
	{
		scanner.ScanComplete -= ScannerScanComplete;
		scanComplete = true;
	}

	protected override Vector3 ActionPosition {
		get { return Machine.CurrentAction.CachedTransform.position; }
	}
}
