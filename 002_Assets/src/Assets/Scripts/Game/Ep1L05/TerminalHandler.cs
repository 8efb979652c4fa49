/*
 * Acts as a door that opens by turning a terminal on the spot and enables its push button once the
 * turn ends. It starts closed unless a saved state is being loaded, and only the first Open call
 * starts the turning coroutine.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Game.Ep1L05
{
    public class TerminalHandler : GameBaseBehaviour, IDoor
    {
        public PushButton PushButton;

        [SerializeThis]
        private bool _isClosed;

        public bool IsOpen
        {
            get { return !_isClosed; }
        }

        public bool IsClosed
        {
            get { return _isClosed; }
        }

        /// <summary>
        /// The opening and closing flags always report false, even while the coroutine is turning
        /// the terminal.
        /// </summary>
        public bool IsOpening
        {
            get { return false; }
        }

        public bool IsClosing
        {
            get { return false; }
        }

        protected override void Awake()
        {
            base.Awake();

            // When the object is being loaded, the saved _isClosed value is kept instead of being
            // reset to closed.
            if(this.IsBeingDeserialized()) return;

            _isClosed = true;
        }

        /// <summary>
        /// This always returns true, and calls after the first one change nothing.
        /// </summary>
        public bool Open()
        {
            if(_isClosed)
            {
                _isClosed = false;
                StartCoroutine(Opening());
            }

            return true;
        }

        private IEnumerator Opening()
        {
            if(Debug.isDebugBuild)
                Debug.Log("Opening door...");
            // The turn runs at 10 degrees per second around the object's own up axis until local Y
            // reaches 315; from 270 that takes 4.5 s.
            while(transform.localEulerAngles.y < 315f)
            {
                transform.RotateAround(transform.position, transform.up, Time.deltaTime*10f);
                yield return null;
            }
            if(Debug.isDebugBuild)
                Debug.Log("Door opened");
            // The push button becomes usable only after the turn has finished.
            PushButton.IsEnabled = true;
            yield return null;
        }

        public bool Close()
        {
            if(Debug.isDebugBuild)
                Debug.Log("Closing door... Closed" );
            return true;
        }
    }
}
