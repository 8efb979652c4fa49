/*
 * Captures the intruder. It stops the catcher, plays the capture animation, calls Capture(true) on
 * the intruder, and starts the TaserSparkle particles and the taser and laughter sounds. After
 * DeathDelay seconds it fires SellerioKilledEvent once. This state has no Finished, so it doesn't
 * end itself.
 */
using System;
using UnityEngine;

namespace AISystem.States.CatcherStates
{
    [Serializable]
    [CanCreate]
    public class TazeSellerio : BaseCatcherState
    {
        //- Private Static variables ----------------------------------------------------------------------------------

        private const float DeathDelay = 4f;

        //- State Variables -------------------------------------------------------------------------------------------

        float time;
        bool killed;

        //- State Functions -------------------------------------------------------------------------------------------

        public override void OnEnter()
        {
            time = 0;
            killed = false;

            catcher.Movement.Stop();

            catcher.AnimCapture = true;
            catcher.AnimMoving = false;
            catcher.Running = false;
            // Requires an Intruder on entry.
            catcher.Intruder.Capture(true);

            // Requires a child named TaserSparkle whose direct children each carry a
            // ParticleSystem.
            Transform sparkleT = catcher.FindChildRecursive("TaserSparkle");
            for (int i = 0; i < sparkleT.childCount; i++)
                sparkleT.GetChild(i).GetComponent<ParticleSystem>().Play();

            if (catcher.AudioTaser != null)
                catcher.AudioTaser.Play();
            if (catcher.AudioLaughterEvil != null)
                catcher.AudioLaughterEvil.Play();
        }

        public override void OnUpdate()
        {
            if (killed)
                return;

            time += Time.deltaTime;
            if (time >= DeathDelay)
            {
                EventManager.FireEvent(new SellerioKilledEvent(catcher));
                // The killed flag stops the event from firing again on later frames.
                killed = true;
            }
        }
        //-------------------------------------------------------------------------------------------------------------
    }
}
