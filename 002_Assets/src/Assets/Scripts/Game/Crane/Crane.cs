/*
 * A hackable crane that drops its load when triggered. InvokeGUI, called with the hacking proxy,
 * captures input, shows the action button, lights the ActiveObjects and can turn on cinematics.
 * The button or the Action key then calls CrateReleased, which dismisses the GUI and moves the
 * state from Ready to Releasing. Update then opens the feet to 90 degrees over ReleaseTime, waits
 * WaitAfterReleaseTime and fires HackingFinished on entering Finished. State, timer and
 * guiDisplayed are saved, so OnDeserialized can restore the button, the highlights and the open
 * feet.
 */
using Assets.Scripts.Events;
using Assets.Scripts.Triggers;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Game.Crane
{
    public class Crane : Hackable
    {
        /// <summary>
        /// Shown code only moves forward through Ready, Releasing, Released and Finished and never
        /// returns to Ready.
        /// </summary>
        protected enum CraneState
        {
            Ready,
            Releasing,
            Released,
            Finished
        }

        private const float ReleaseTime = 0.15f;
        private const float WaitAfterReleaseTime = 4f;

        [UnityEngine.SerializeField]
        protected bool cinematics;

        private ActiveObject[] activeObjects;

        private GUIButtonObject _btnAction;

        private TriggerableHackingProxy _hackingProxy;

        [SerializeThis]
        protected CraneState state = CraneState.Ready;

        [SerializeThis]
        protected float time;

        [SerializeThis]
        protected bool guiDisplayed;

        /// <summary>
        /// When false, IsAvailable refuses and button clicks are ignored; the Action key path
        /// checks only the state.
        /// </summary>
        [SerializeThis]
        [UnityEngine.SerializeField]
        private bool IsAvailableForControl = true;
        
        #region Feet

        readonly List<Transform> _feetRight = new List<Transform>(4);
        readonly List<Transform> _feetLeft = new List<Transform>(4);
        
        #endregion

        protected override void Awake()
        {
            base.Awake();

            // Unlike the Hackable default, clicking elsewhere does not cancel this crane.
            this.cancelByClick = false;
            this._btnAction = FindChildRecursive(this.CachedTransform, "GUIButtonAction").gameObject.GetComponent<GUIButtonObject>();
            this._btnAction.OnClicked += this._btnAction_OnClicked;

            this.activeObjects = this.GetComponentsInChildren<ActiveObject>();
            
            // Names are matched by substring, so every child whose name contains FootRight or
            // FootLeft is rotated.
            foreach (var child in this.GetComponentsInChildren<Transform>())
            {
                if (child.gameObject.name.Contains("FootRight"))
                {
                    this._feetRight.Add(child);
                }
                if (child.gameObject.name.Contains("FootLeft"))
                {
                    this._feetLeft.Add(child);
                }
            }
        }

        private void Start()
        {
            if (this.IsBeingDeserialized())
            {
                return;
            }

            this.TurnOff();
        }

        private void OnDeserialized()
        {
            if (this.guiDisplayed)
            {
                this._btnAction.gameObject.SetActive(true);
                this.TurnOn();
            }
            else
            {
                this.TurnOff();
            }
            if (this.state == CraneState.Released || this.state == CraneState.Finished)
            {
                // Released or Finished means the feet were already open, so they snap straight to
                // 90 degrees.
                this.RotateFeet(90);
            }
        }

        private void OnDestroy()
        {
            // Drops the cinematics subscription in case the crane is destroyed while it is still
            // registered.
            EventManager.Unregister<CinematicCancelledEvent>(this.CinematicsCancelled);
        }
        private void TurnOn()
        {
            for (int i = 0; i < this.activeObjects.Length; i++)
            {
                if (this.activeObjects[i] != null)
                {
                    this.activeObjects[i].TurnOn(true);
                }
            }
        }

        private void TurnOff()
        {
            for (int i = 0; i < this.activeObjects.Length; i++)
            {
                if (this.activeObjects[i] != null)
                {
                    this.activeObjects[i].TurnOff();
                }
            }
        }

        private void CrateReleased()
        {
            this.DismissGUI();
            this.time = 0f;
            this.state = CraneState.Releasing;
        }

        private void _btnAction_OnClicked(object sender, EventArgs e)
        {
            if (!this.IsAvailable())
            {
                return;
            }

            this.CrateReleased();
        }

        public override bool IsAvailable()
        {
            return this.IsAvailableForControl && this.state == CraneState.Ready;
        }

        public override void InvokeGUI(TriggerableHackingProxy hackingProxy)
        {
            // The proxy is kept even when the crane is not Ready, so SwitchTarget can still reach
            // it.
            this._hackingProxy = hackingProxy;

            if (this.state != CraneState.Ready)
            {
                return;
            }

            Singleton<GameManager>.Instance.CaptureInput(this);

            this._btnAction.gameObject.SetActive(true);

            this.TurnOn();

            this.guiDisplayed = true;

            if (cinematics)
            {
                CinematicsCamera cinematicsCamera = Singleton<GameManager>.Instance.ActiveCamera.GetComponentInChildren<CinematicsCamera>();
                if (cinematicsCamera != null)
                {
                    cinematicsCamera.TurnCinematicsOn(true);
                    // The cancel listener is registered only when a cinematics camera exists;
                    // DismissGUI unregisters under the same condition.
                    EventManager.Register<CinematicCancelledEvent>(this.CinematicsCancelled);
                }
            }
        }

        /// <summary>
        /// Cancelling the cinematics turns the highlights off and reports hacking finished without
        /// releasing the load or changing the state.
        /// </summary>
        private void CinematicsCancelled(CinematicCancelledEvent data)
        {
            this.TurnOff();
            EventManager.FireEvent(new HackingFinished(this));
        }
        
        /// <summary>
        /// Depends on InvokeGUI having stored the proxy first.
        /// </summary>
        private void SwitchTarget(object o, EventArgs eventArgs)
        {
            this.DismissGUI();
            this._hackingProxy.MoveToNextTarget();
        }

        private void HandleInput()
        {
            if (Singleton<GameManager>.Instance.GetCapturedInput(false) != this)
            {
                return;
            }

            // The Action key releases only in Ready and only while this crane holds the input
            // capture.
            if (this.state == CraneState.Ready && Singleton<GameManager>.Instance.Controls.Action())
            {
                this.CrateReleased();
            }
        }

        private void RotateFeet(float angle)
        {
            for (int i = 0; i < this._feetLeft.Count; i++)
            {
                // Left feet turn +angle and right feet -angle about local Y, so both sides open
                // symmetrically.
                this._feetLeft[i].localRotation = Quaternion.Euler(0f, angle, 0f);
            }

            for (int i = 0; i < this._feetRight.Count; i++)
            {
                this._feetRight[i].localRotation = Quaternion.Euler(0f, -angle, 0f);
            }
        }

        private void Update()
        {
            switch (state)
            {
                case CraneState.Ready:
                    if (this.guiDisplayed)
                    {
                        this.HandleInput();
                    }
                    break;
                case CraneState.Releasing:
                    this.time += Time.deltaTime;
                    float angle = 0f;
                    // At or past ReleaseTime the feet snap to exactly 90 degrees, and the timer
                    // resets for the wait phase.
                    if (time >= ReleaseTime)
                    {
                        this.state = CraneState.Released;
                        this.time = 0f;
                        angle = 90f;
                    }
                    else
                    {
                        // Eased opening: at half of ReleaseTime, 0.075 seconds, the feet are at 45
                        // degrees.
                        angle = Mathf.SmoothStep(0f, 90f, time / ReleaseTime);
                    }

                    this.RotateFeet(angle);

                    break;
                case CraneState.Released:
                    this.time += Time.deltaTime;
                    if (time >= WaitAfterReleaseTime)
                    {
                        this.state = CraneState.Finished;
                        // Fires once, since the state leaves Released on the same frame.
                        EventManager.FireEvent(new HackingFinished(this));
                    }
                    break;
                case CraneState.Finished:
                    break;
                default:
                    break;
            }
        }

        public override void DismissGUI()
        {
            // Releases input without checking who holds it.
            Singleton<GameManager>.Instance.ReleaseInput();

            this._btnAction.gameObject.SetActive(false);

            this.TurnOff();

            this.guiDisplayed = false;

            if (this.cinematics)
            {
                CinematicsCamera cinematicsCamera = Singleton<GameManager>.Instance.ActiveCamera.GetComponentInChildren<CinematicsCamera>();
                if (cinematicsCamera != null)
                {
                    cinematicsCamera.TurnCinematicsOff();
                    EventManager.Unregister<CinematicCancelledEvent>(this.CinematicsCancelled);
                }
            }
        }
    }
}
