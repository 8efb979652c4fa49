/*
 * Base class for objects that a hacking proxy can take over. By default it is always available and
 * cancelled by a click, and its InvokeGUI and DismissGUI hooks do nothing until a subclass
 * overrides them.
 */
using Assets.Scripts.Triggers;

namespace Assets.Scripts.Game.Crane
{
    public abstract class Hackable : GameBaseBehaviour
    {
        protected bool cancelByClick = true;

        public bool CancelByClick
        {
            get
            {
                return this.cancelByClick;
            }
        }
        
        public virtual bool IsAvailable()
        {
            return true;
        }

        public virtual void InvokeGUI(TriggerableHackingProxy hackingProxy)
        {

        }

        public virtual void DismissGUI()
        {
            
        }
    }
}
