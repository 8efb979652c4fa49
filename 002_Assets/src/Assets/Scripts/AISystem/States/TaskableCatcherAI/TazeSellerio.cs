/*
 * Plays the capture. On entry the catcher stops, switches to the capture animation, captures the
 * intruder, starts the particle systems under its TaserSparkle child, and plays the taser and
 * laughter sounds if they are set. DeathDelay seconds later, a SellerioKilledEvent for this
 * catcher is fired through EventManager, once per entry.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace AISystem.States.TaskableCatcherAI
{
    [Serializable]
    [CanCreate]
    public class TazeSellerio : BaseTaskableCatcherState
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

            // Every direct child of TaserSparkle is expected to carry a ParticleSystem; the array
            // is rebuilt on each entry.
            var sparkleT = catcher.FindChildRecursive("TaserSparkle");
            var taserParticles = new ParticleSystem[sparkleT.childCount];
            for (int i = 0; i < sparkleT.childCount; i++)
                taserParticles[i] = sparkleT.GetChild(i).GetComponent<ParticleSystem>();

            catcher.Movement.Stop();

            catcher.AnimCapture = true;
            catcher.AnimMoving = false;
            catcher.Running = false;
            catcher.Intruder.Capture(true);

            for (int i = 0; i < taserParticles.Length; i++)
                taserParticles[i].Play();

            if (catcher.AudioTaser != null)
                catcher.AudioTaser.Play();
            if (catcher.AudioLaughterEvil != null)
                catcher.AudioLaughterEvil.Play();
        }

        //-------------------------------------------------------------------------------------------------------------
        public override void OnUpdate()
        {
            if (killed)
                return;

            time += Time.deltaTime;
            // The killed flag limits the event to one firing, on the first frame at or past
            // DeathDelay.
            if (time >= DeathDelay)
            {
                EventManager.FireEvent(new SellerioKilledEvent(catcher));
                killed = true;
            }
        }
    }
}
