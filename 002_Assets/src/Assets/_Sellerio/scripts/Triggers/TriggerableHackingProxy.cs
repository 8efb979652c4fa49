/*
 * Passes a trigger on to a ring of Hackable targets. It opens the GUI of the first available
 * target, searching from the remembered index. It can move on to the next available target or
 * dismiss the current target's GUI. It counts as enabled only while at least one target is
 * available.
 */
using Assets.Scripts.Game.Crane;

using UnityEngine;

namespace Assets.Scripts.Triggers
{
    public class TriggerableHackingProxy : Triggerable
    {
        public Hackable[] Targets;

        [SerializeThis]
        private int current;

        public bool CancelByClick
        {
            // With no targets, or an index past the end, there is no target to ask, so it returns
            // true.
            get { return Targets == null || current >= Targets.Length || Targets[current].CancelByClick; }
        }

        public override bool TriggerEnabled
        {
            get { return base.TriggerEnabled && NextAvailable(0) >= 0; }
        }

        protected override bool DoTrigger(int triggerState, GameObject sender)
        {
            return InvokeTarget(NextAvailable(0));
        }

        public void MoveToNextTarget()
        {
            InvokeTarget(NextAvailable(1));
        }

        public void CancelHacking()
        {
            if(Targets != null && current < Targets.Length)
                Targets[current].DismissGUI();
        }

        private int NextAvailable(int offset)
        {
            if(Targets == null)
                return -1;

            for(var i = 0; i < Targets.Length; ++i)
            {
                // Wraps around the ring: with 3 targets, current 2 and offset 1, it checks 0, then
                // 1, then 2.
                var index = (current + offset + i) % Targets.Length;
                if(Targets[index] != null && Targets[index].IsAvailable())
                    return index;
            }

            return -1;
        }

        private bool InvokeTarget(int index)
        {
            if(index < 0)
                return false;

            // Remembered so the next search and CancelHacking start from this target.
            current = index;
            Targets[index].InvokeGUI(this);
            return true;
        }
    }
}
