/*
 * Puzzle with three ProgressMeter children. Trigger states 0, 1 and 2 each add a fixed step to
 * every meter, and any step a meter rejects resets all three to their start values 2, 5 and 3.
 * State 3 is itself a reset. Awake finds the meters by child name and, unless a saved level is
 * being loaded, enables triggering and applies the reset.
 */
using UnityEngine;

namespace Assets.Scripts.ProgressMeter
{
    public class EqualizeMinigame : Triggerable
    {
        private ProgressMeter _meter1;
        private ProgressMeter _meter2;
        private ProgressMeter _meter3;

        protected override void Awake ()
        {
            base.Awake ();

            _meter1 = FindChildRecursive(CachedTransform, "ProgressMeter1").GetComponent<ProgressMeter>();
            _meter2 = FindChildRecursive (CachedTransform, "ProgressMeter2").GetComponent<ProgressMeter>();
            _meter3 = FindChildRecursive (CachedTransform, "ProgressMeter3").GetComponent<ProgressMeter>();

            if (this.IsBeingDeserialized())
                return;

            //Trigger immer möglich
            TriggerEnabled = true;

            Reset ();
        }
        
        protected override bool DoTrigger(int triggerState, GameObject sender)
        {
            switch (triggerState) {
                case 0:
                    // Meters are updated in order, and a rejected step stops the chain; meters
                    // already changed keep their new value only until Reset overwrites all three.
                    // Example with every step accepted: from 2,5,3, state 0 gives 4,3,2.
                    if (!_meter1.SetRelativeValue (2))
                        Reset ();
                    else if (!_meter2.SetRelativeValue (-2))
                        Reset ();
                    else if (!_meter3.SetRelativeValue (-1))
                        Reset ();
                    return true;
                case 1:
                    if (!_meter1.SetRelativeValue (-1))
                        Reset ();
                    else if (!_meter2.SetRelativeValue (2))
                        Reset ();
                    else if (!_meter3.SetRelativeValue (1))
                        Reset ();
                    return true;
                case 2:
                    if (!_meter1.SetRelativeValue (1))
                        Reset ();
                    else if (!_meter2.SetRelativeValue (-1))
                        Reset ();
                    else if (!_meter3.SetRelativeValue (1))
                        Reset ();
                    return true;
                case 3:
                    Reset ();
                    return true;
                default:
                    return false;
            }
        }

        private void Reset()
        {
            // TriggerState is set to 3, matching the reset case in DoTrigger.
            TriggerState = 3;
            _meter1.SetAbsoluteValue (2);
            _meter2.SetAbsoluteValue (5);
            _meter3.SetAbsoluteValue (3);
        }
    }
}
