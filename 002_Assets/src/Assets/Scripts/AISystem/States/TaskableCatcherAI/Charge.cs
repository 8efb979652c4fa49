/*
 * Holds the catcher at a charger. On entry it turns to 180, switches to the charging animation,
 * marks the charger of the current CatcherChargeTask as charging and in use by this catcher, and
 * turns sight off; OnExit undoes each of these. It can also swap in its own Front and Rear
 * detection parameters while charging, keeping the previous ones to restore.
 */
using System;

namespace AISystem.States.TaskableCatcherAI
{
    [Serializable]
    [CanCreate]
    public class Charge : BaseTaskableCatcherState
    {
        public bool UseOwnDetectorParams;

        public SellerioDetectionParameters Front;
        public SellerioDetectionParameters Rear;

        [SerializeThis]
        SellerioDetectionParameters oldFront;

        [SerializeThis]
        SellerioDetectionParameters oldRear;

        //- State Functions -------------------------------------------------------------------------------------------

        public override void OnEnter()
        {
            // The explicit cast throws if the current task is not a CatcherChargeTask, so this
            // state works only under a charge task.
            var task = (CatcherChargeTask) catcher.CurrentTask;

            catcher.Rotation.RotateTo(180, RotationType.ShortestPath);

            catcher.AnimMoving   = false;
            catcher.AnimCharging = true;

            task.ChargerToUse.Charging = true;
            task.ChargerToUse.ChargingCatcher = catcher;

            catcher.DisableSight();

            // The previous parameters are saved before they are overwritten so that OnExit can put
            // them back.
            if (UseOwnDetectorParams)
            {
                oldFront = catcher.SellerioDetector.FrontDetection;
                oldRear = catcher.SellerioDetector.RearDetection;
                catcher.SellerioDetector.FrontDetection = Front;
                catcher.SellerioDetector.RearDetection = Rear;
            }
        }

        public override void OnExit()
        {
            // The task is read again here, so the current task must still be a charge task when
            // the state is left.
            var task = (CatcherChargeTask) catcher.CurrentTask;

            catcher.AnimCharging = false;

            task.ChargerToUse.Charging = false;
            task.ChargerToUse.ChargingCatcher = null;

            catcher.EnableSight();

            if (UseOwnDetectorParams)
            {
                catcher.SellerioDetector.FrontDetection = oldFront;
                catcher.SellerioDetector.RearDetection = oldRear;

                oldFront = oldRear = null;
            }
        }
        //-------------------------------------------------------------------------------------------------------------

    }
}
