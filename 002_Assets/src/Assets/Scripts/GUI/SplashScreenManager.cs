/*
 * Plays a chain of splash panels one after another. SplashScreenManager shows the first screen in
 * Start. After that, each Update polls the current screen's Finished flag and, once it is set,
 * hides that screen and shows the next. Each screen decides when it is done: TimedSplashScreen
 * after a delay, and ObbDownloadSplashScreen as soon as it is shown. LoadingSplashScreen never
 * sets the flag and starts an async scene load instead. SplashScreenBase owns the Canvas toggling
 * and the finished flag that the manager reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.GUI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.GUI
{
    public class SplashScreenManager : MonoBehaviour
    {
        public List<SplashScreenBase> SplashScreens;
        /// <summary>
        /// Index of the screen currently shown; once it reaches SplashScreens.Count the sequence is
        /// over and Update stops polling.
        /// </summary>
        private int idx = 0;
        private bool _enabled = true;

        private void Start()
        {
            if(!_enabled)
            {
                // With the sequence switched off, no panel is shown and scene index 1 is loaded
                // directly.
                Application.LoadLevelAsync(1);
                return;
            }
            if (SplashScreens != null && SplashScreens.Count > 0)
                SplashScreens[0].Show();
        }

        private void Update()
        {
            if (!_enabled || SplashScreens == null || idx >= SplashScreens.Count) return;
            // Loops so that several already-finished screens can pass in one frame. Example with
            // [Timed, Obb, Loading]: when Timed finishes it is hidden and Obb is shown. Obb is
            // finished on Show, so the next pass hides it and shows Loading, which is not
            // finished, and the loop stops.
            while (CycleSplashScreen()) { }
        }

        private bool CycleSplashScreen()
        {
            if (!SplashScreens[idx].Finished) return false;

            SplashScreens[idx].Hide();
            idx += 1;
            // Returns false after the last screen so the while loop in Update ends; that last
            // screen has already been hidden.
            if (idx >= SplashScreens.Count) return false;
            SplashScreens[idx].Show();

            return true;
        }
    }

    public class LoadingSplashScreen : SplashScreenBase
    {
        [SerializeField]
        protected Text messageBox;

        [SerializeField]
        protected int levelToLoad;

        public override void Show()
        {
            base.Show();
            StartCoroutine(ShowRandomMessages());
            StartCoroutine(LoadLevel());
        }

        protected IEnumerator LoadLevel()
        {
            // Delays the load request by one frame, so it is issued after the panel activated in
            // Show.
            yield return null;
            Application.LoadLevelAsync(levelToLoad);
        }

        protected IEnumerator ShowRandomMessages()
        {
            while (true)
            {
                // Random.Range with int arguments excludes the upper bound, so every index is
                // valid; the same quote can be picked twice in a row.
                messageBox.text = Pager.LoadingQuotes[UnityEngine.Random.Range(0, Pager.LoadingQuotes.Length)];
                yield return new WaitForSeconds(3f);
            }
        }
    }

    [RequireComponent(typeof(ObbLoader))]
    public class ObbDownloadSplashScreen : SplashScreenBase
    {
        [SerializeField]
        protected Text messageBox;

        protected ObbLoader obbLoader;
        protected override void Awake()
        {
            base.Awake();
            obbLoader = GetComponent<ObbLoader>();
        }

        public override void Show()
        {
            base.Show();
            finished = true;
        }

        private void RegisterObbLoaderEvents()
        {
            obbLoader.DownloadComplete += OnObbDownloadComplete;
            obbLoader.DownloadError += OnObbDownloadError;
            obbLoader.DownloadProgress += OnObbDownloadProgress;
        }

        private void UnregisterObbLoaderEvents()
        {
            obbLoader.DownloadComplete -= OnObbDownloadComplete;
            obbLoader.DownloadError -= OnObbDownloadError;
            obbLoader.DownloadProgress -= OnObbDownloadProgress;
        }

        private void OnObbDownloadProgress(int percentage)
        {
            messageBox.text = string.Format("Downloading game data... ({0}%)", percentage);
        }

        private void OnObbDownloadError(string msg)
        {
            UnregisterObbLoaderEvents();
            messageBox.text = msg;
        }

        private void OnObbDownloadComplete()
        {
            UnregisterObbLoaderEvents();
            finished = true;
        }
    }
    public class SplashScreenBase : MonoBehaviour
    {
        [SerializeField]
        protected Canvas splashPanel;

        /// <summary>
        /// Never cleared in these classes, so once set a screen stays finished if it is shown
        /// again.
        /// </summary>
        protected bool finished = false;
        public bool Finished { get { return finished; } }

        protected virtual void Awake()
        {
            splashPanel.gameObject.SetActive(false);
        }

        public virtual void Show()
        {
            splashPanel.gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            splashPanel.gameObject.SetActive(false);
        }
    }

    public class TimedSplashScreen : SplashScreenBase
    {
        [SerializeField]
        protected float timeOut;
        public override void Show()
        {
            base.Show();
            StartCoroutine(TimeOut());
        }

        protected IEnumerator TimeOut()
        {
            yield return new WaitForSeconds(timeOut);
            finished = true;
        }
    }
}
