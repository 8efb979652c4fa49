/*
 * Base for overseer states: OnAwake fetches the owner's OverseerAI component and keeps it in
 * overseer for subclasses to use.
 */
using System;

namespace AISystem.States.OverseerStates
{
    [Serializable]
    [Category("Overseer")]
    [CanCreate(false)]
    [SerializeAll]
    public class BaseOverseerState : Simple
    {
        protected OverseerAI overseer;

        public override void OnAwake()
        {
            overseer = owner.GetComponent<OverseerAI>();
        }
    }
}
