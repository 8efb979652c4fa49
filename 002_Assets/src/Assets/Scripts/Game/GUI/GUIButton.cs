/*
 * An in-world button that starts hidden, is shown by Enable and reacts to taps. A tap or
 * double-tap calls Clicked, which gives priority to a callback, then to a Sellerio state that
 * accepts input, and otherwise has the Sellerio perform its action. Each click also plays a short
 * press along local z, driven from Update. The serialized feedback fields let a save restore a
 * press in progress.
 */
using System;
using Assets.Scripts.Game;
using UnityEngine;

namespace Assets.Scripts.Game
{
    public class GUIButton : Gui3Object
    {
        /// <summary>
        /// The press lasts 0.2 s and moves the button at most 0.2 units along z.
        /// </summary>
        private const float FeedbackTime = 0.2f;
        private const float FeedbackMove = 0.2f;

        [SerializeThis]
        protected GameAction _action;

        [SerializeThis]
        protected Sellerio _sellerio;

        protected Action<object, EventArgs> _callback;

        [SerializeThis]
        protected bool feedback;

        [SerializeThis]
        protected float feedbackTime;

        [SerializeThis]
        protected float feedbackStartZ;

        protected virtual void Start ()
        {
            // A fresh button hides itself; a loaded one keeps its saved active state.
            if( this.IsBeingDeserialized() ) return;
            gameObject.SetActive(false);
        }

        public void Enable(Sellerio sellerio, GameAction action)
        {
            _sellerio = sellerio;
            _action = action;
            
            gameObject.SetActive(true);
        }

        public void Enable (Sellerio sellerio, Action<object, EventArgs> callback)
        {
            // The sellerio argument is not stored; clicks go to the callback instead.
            _callback = callback;
            
            gameObject.SetActive (true);
        }

        public void Disable ()
        {
            gameObject.SetActive(false);
        }

        public override void HandleInput(Gesture gesture)
        {
            if (gesture.Type == GestureType.Tap || gesture.Type == GestureType.DoubleTap)
            {
                Clicked();
            }
        }

        public virtual void Clicked ()
        {
            // Once set, a callback takes precedence on every later click, and Enable with an
            // action does not clear it.
            if (_callback != null)
            {
                StartFeedback();
                _callback(this, null);
                return;
            }

            if (_sellerio == null)
            {
                return;
            }

            // A Sellerio state that accepts input receives the click instead of a general action.
            if ((_sellerio.CurrentState is ISellerioStateWithInput) && ((ISellerioStateWithInput)_sellerio.CurrentState).InputEnabled)
            {
                StartFeedback();
                ((ISellerioStateWithInput)_sellerio.CurrentState).SendInput();
                return;
            }

            StartFeedback();
            _sellerio.DoAction();
        }

        protected void StartFeedback()
        {
            // A press in progress is not restarted, so feedbackStartZ keeps the resting z instead
            // of a displaced one.
            if (feedback)
            {
                return;
            }

            feedback = true;
            feedbackTime = 0f;
            InitializeFeedback();
        }

        protected void EndFeedback()
        {
            feedback = false;
        }

        protected virtual void InitializeFeedback()
        {
            feedbackStartZ = CachedTransform.localPosition.z;
        }

        protected virtual void UpdateFeedback()
        {
            if (feedbackTime >= FeedbackTime)
            {
                EndFeedback();
                CachedTransform.localPosition = CachedTransform.localPosition.SetZ(feedbackStartZ);
            }
            else
            {
                // The offset is sin(t/0.2*pi)*0.2: 0 at the start, a peak of 0.2 at t = 0.1 s, and
                // back to 0 at 0.2 s. At the end, z is set exactly to feedbackStartZ.
                CachedTransform.localPosition = CachedTransform.localPosition.SetZ(feedbackStartZ + Mathf.Sin(feedbackTime / FeedbackTime * Mathf.PI) * FeedbackMove);
            }
        }

        private void Update()
        {
            if (LevelSerializer.IsDeserializing) return;

            if (!feedback)
            {
                return;
            }

            // The press advances by CustomTime.guiDeltaTime, not Time.deltaTime.
            feedbackTime += CustomTime.guiDeltaTime;
            UpdateFeedback();
        }
    }
}
