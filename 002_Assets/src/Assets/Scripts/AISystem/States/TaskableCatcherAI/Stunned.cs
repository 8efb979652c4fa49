/*
 * Stops the catcher and plays the stun animation. After BlowUpAfter seconds, three by default, it
 * switches the catcher to its ragdoll and pushes every ragdoll rigidbody away from the catcher's
 * position, once. The blown-up flag and timer are reset on each entry.
 */
using System;
using UnityEngine;

namespace AISystem.States.TaskableCatcherAI
{
    [Serializable]
    [CanCreate]
    public class Stunned : BaseTaskableCatcherState
    {
        //- Public Variables ------------------------------------------------------------------------------------------

        public float BlowUpAfter = 3;
        public float ExplosionForce = 8f;

        //- State Variables -------------------------------------------------------------------------------------------

        [SerializeThis]
        bool blownUp;

        [SerializeThis]
        float blowUpTimer;

        //- State Functions -------------------------------------------------------------------------------------------

        public override void OnEnter()
        {
            catcher.Movement.Stop();
            catcher.AnimStunned = true;

            blownUp = false;
            blowUpTimer = 0;
        }

        public override void OnUpdate()
        {
            // A negative BlowUpAfter turns the blow-up off, so the catcher stays stunned for as
            // long as the state lasts; blownUp prevents a second blast.
            if (blownUp || BlowUpAfter < 0)
                return;

            blowUpTimer += Time.deltaTime;
            
            if (blowUpTimer >= BlowUpAfter)
            {
                blownUp = true;
                catcher.RagdollSwitcher.Ragdoll = true;

                // Each body gets an impulse of ExplosionForce from an explosion of radius 2
                // centred on the catcher, with no upward modifier.
                foreach (Rigidbody rb in catcher.RagdollSwitcher.RagdollModel.GetComponentsInChildren<Rigidbody>())
                    rb.AddExplosionForce(ExplosionForce, catcher.CachedTransform.position, 2, 0, ForceMode.Impulse);
            }
        }
        //-------------------------------------------------------------------------------------------------------------

    }
}
