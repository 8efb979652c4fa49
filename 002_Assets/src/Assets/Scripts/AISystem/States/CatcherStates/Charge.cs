/*
 * Keeps the catcher in its charger. On enter it resets the patrol count, turns to 180, starts the
 * charging animation, marks the charger as in use by this catcher and disables sight. It can also
 * swap in its own front and rear detection settings. Time is added up each update, and OnExit
 * undoes each of these changes.
 */
using System;
using AISystem.Conditions.Misc;
using UnityEngine;

namespace AISystem.States.CatcherStates
{
    [Serializable]
    [CanCreate]
    public class Charge : BaseCatcherState, IFinishable
    {
        public bool UseOwnDetectorParams;

        public SellerioDetectionParameters Front;
        public SellerioDetectionParameters Rear;

        /// <summary>
        /// Detector settings that were replaced on enter, put back in OnExit.
        /// </summary>
        [SerializeThis]
        SellerioDetectionParameters oldFront;

        [SerializeThis]
        SellerioDetectionParameters oldRear;

        float time;

        [DoNotSerialize]
        public bool Finished { get { return time >= catcher.ChargeTime && !catcher.LockedInCharger; } }

        //- State Functions -------------------------------------------------------------------------------------------

        public override void OnEnter()
        {
            time = 0;
            // Restarts the count that Patrol.RoundEnded compares with PatrolsBetweenCharges.
            catcher.PatrolCounter = 0;
            catcher.Rotation.RotateTo(180, RotationType.ShortestPath);

            catcher.AnimMoving   = false;
            catcher.AnimCharging = true;

            catcher.UseCharger.Charging = true;
            catcher.UseCharger.ChargingCatcher = catcher;

            catcher.DisableSight();

            // OnExit restores the saved settings only under this same flag.
            if (UseOwnDetectorParams)
            {
                oldFront = catcher.SellerioDetector.FrontDetection;
                oldRear = catcher.SellerioDetector.RearDetection;
                catcher.SellerioDetector.FrontDetection = Front;
                catcher.SellerioDetector.RearDetection = Rear;
            }
        }

        public override void OnUpdate()
        {
            time += Time.deltaTime;
        }

        public override void OnExit()
        {
            catcher.AnimCharging = false;

            catcher.UseCharger.Charging = false;
            catcher.UseCharger.ChargingCatcher = null;

            catcher.EnableSight();

            if (UseOwnDetectorParams)
            {
                catcher.SellerioDetector.FrontDetection = oldFront;
                catcher.SellerioDetector.RearDetection = oldRear;

                // References are dropped once restored.
                oldFront = oldRear = null;
            }
        }
        //-------------------------------------------------------------------------------------------------------------
    }
}
