/*
 * Turns two parameterless private methods into ScannerLocked and ScanComplete events; each method
 * does nothing when no handler is attached.
 */
using System;
using Assets.Scripts.Game;

public class FullbodyScannerReceiver : GameBaseBehaviour
{
    public event EventHandler ScannerLocked;
    public event EventHandler ScanComplete;

    //Methods used in animation

    private void AnimScannerLocked()
    {
        if (ScannerLocked != null)
        {
            ScannerLocked(this, EventArgs.Empty);
        }
    }

    private void AnimScanComplete()
    {
        if (ScanComplete != null)
        {
            ScanComplete(this, EventArgs.Empty);
        }
    }
}
