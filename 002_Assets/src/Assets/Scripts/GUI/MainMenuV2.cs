/*
 * Drives the main menu: a camera that glides between fixed spots for the main, level-selection,
 * options, extras and mode-selection screens, the sub-screen objects shown at each spot, and
 * gamepad navigation of the four main buttons. The static State says which screen takes input. The
 * switch methods move the camera, toggle screen objects and set State after a short delay, and the
 * sub-screens read State and GamePadConnected to decide whether to react. Starting or continuing a
 * game fades in a canvas and then hands control to GameManager.
 */
namespace Assets.Scripts.GUI
{
    using System;
    using System.Collections;
    using Assets.Scripts.Managers;
    using InControl;
    using UnityEngine;
    using UnityEngine.UI;

    public class MainMenuV2 : Singleton<MainMenuV2>
    {
        public Button[] Buttons;
        public SpringCamera MainCamera;
        public Canvas FadeToIntroCanvas;
        public GameObject ControllerSelectedItem1;
        public GameObject ControllerSelectedItem2;

        /// <summary>
        /// Static, so it outlives the menu object and is read by the sub-screens; Start resets it
        /// to MainScreen so a value left from an earlier visit does not carry over.
        /// </summary>
        public static MainMenuState State = MainMenuState.MainScreen;

        public MainMenuV2LevelSelection LevelSelectionScreen;
        public MainMenuV2Options OptionsScreen;
        public MainMenuV2Extras ExtrasScreen;
        public MainMenuV2Achievements AchievementsScreen;
        public MainMenuV2ModeSelection ModeSelectionScreen;

        public GameObject BackButtonA;
        public GameObject BackButtonB;
        public GameObject AchievementsParent;
        public GameObject ExtrasParent;

        private readonly Vector3 _mainMenuPosition = new Vector3(0.83f, 3.64f, 1.9f);
        private readonly Vector3 _mainMenuRotation = Vector3.zero;

        private readonly Vector3 _levelSelectionPosition = new Vector3(8.28f, 3.64f, 1.9f);
        private readonly Vector3 _levelSelectionRotation = Vector3.zero;

        private readonly Vector3 _optionsPosition = new Vector3(8.08f, 3.64f, 1.9f);
        private readonly Vector3 _optionsRotation = Vector3.zero;

        private readonly Vector3 _modeSelectionPosition = new Vector3(8.28f, 3.64f, 1.9f);
        private readonly Vector3 _modeSelectionRotation = Vector3.zero;

        /// <summary>
        /// Cleared once a new game or continue begins, so Back or Escape during the fade no longer
        /// quits the application.
        /// </summary>
        private bool allowExitGame;

        private Coroutine _introMovie;
        /// <summary>
        /// Which main button the gamepad marker is on, 0 to 3 in Buttons order; RepositionMarker
        /// wraps it into that range.
        /// </summary>
        private int _controllerItemIndex;
        /// <summary>
        /// Shared with the sub-screens, which read it in their Update and UpdateGamepad methods.
        /// </summary>
        public static bool GamePadConnected = false;

        private void Start()
        {
            allowExitGame = true;
            State = MainMenuState.MainScreen;
            MainCamera.SetTarget(_mainMenuPosition);

            InputManager.OnDeviceAttached += UpdateGamepad;
            InputManager.OnDeviceDetached += UpdateGamepad;

            // Called once with no device so the markers and sub-screens reflect the controller
            // state at startup, not just after the first attach or detach.
            UpdateGamepad(null);
        }

        protected void OnDestroy()
        {
            // InputManager's events are static, so without removing the handlers they would keep
            // calling into this destroyed menu.
            InputManager.OnDeviceAttached -= UpdateGamepad;
            InputManager.OnDeviceDetached -= UpdateGamepad;
        }

        protected override void InitSingleton()
        {
            LocalizeMenu();
        }

        /// <summary>
        /// The device argument is ignored: the connected flag comes from GameManager, and then each
        /// sub-screen refreshes its own cursor.
        /// </summary>
        private void UpdateGamepad(InputDevice obj)
        {
            GamePadConnected = GameManager.Instance.GamepadConnected;
            ControllerSelectedItem1.SetActive(GamePadConnected);
            ControllerSelectedItem2.SetActive(GamePadConnected);
            if (GamePadConnected) RepositionMarker();

            AchievementsScreen.UpdateGamepad();
            ExtrasScreen.UpdateGamepad();
            OptionsScreen.UpdateGamepad();
            ModeSelectionScreen.UpdateGamepad();
        }

        private void LocalizeMenu()
        {
            // Same test as NewContinueClick, so the first button's label matches what clicking it
            // does.
            if (LevelSerializer.SaveGameExists || GameState.CurrentLevel >= 0)
            {
                Buttons[0].GetComponentInChildren<Text>().text = Language.Get("MAINMENU_CONTINUE");
            }
            else
            {
             	Buttons[0].GetComponentInChildren<Text>().text = Language.Get("MAINMENU_NEWGAME");
            }
            
            Buttons[1].GetComponentInChildren<Text>().text = Language.Get("MAINMENU_REPLAY");
            Buttons[2].GetComponentInChildren<Text>().text = Language.Get("MAINMENU_EXTRAS");
            Buttons[3].GetComponentInChildren<Text>().text = Language.Get("MAINMENU_OPTIONS");
        }

        public void SwitchCameraToMainSelection()
        {
            MainCamera.SetTarget(_mainMenuPosition);
            MainCamera.SetRotation(_mainMenuRotation.y, _mainMenuRotation.x);

            // Leaving the options screen calls GameState.SaveData, so settings changed there are
            // kept.
            if (State == MainMenuState.Options) GameState.SaveData();
            StartCoroutine(DelayedStateChange(MainMenuState.MainScreen));
        }

        public void SwitchCameraToLevelSelection()
        {
            BackButtonA.gameObject.SetActive(true);
            BackButtonB.gameObject.SetActive(false);
            LevelSelectionScreen.gameObject.SetActive(true);
            OptionsScreen.gameObject.SetActive(false);
            ExtrasScreen.gameObject.SetActive(false);
            ModeSelectionScreen.gameObject.SetActive(false);
            AchievementsParent.SetActive(false);
            
            MainCamera.SetTarget(_levelSelectionPosition);
            MainCamera.SetRotation(_levelSelectionRotation.y, _levelSelectionRotation.x);

            // Index 1 is the entry Select maps to level selection, so the marker sits on it when
            // the main screen returns.
            _controllerItemIndex = 1;
            RepositionMarker();
            
            StartCoroutine(DelayedStateChange(MainMenuState.LevelSelection));
        }

        public void SwitchCameraToOptions()
        {
            BackButtonA.gameObject.SetActive(true);
            BackButtonB.gameObject.SetActive(false);
            LevelSelectionScreen.gameObject.SetActive(false);
            ExtrasScreen.gameObject.SetActive(false);
            OptionsScreen.gameObject.SetActive(true);
            ModeSelectionScreen.gameObject.SetActive(false);
            AchievementsParent.SetActive(false);

            MainCamera.SetTarget(_optionsPosition);
            MainCamera.SetRotation(_optionsRotation.y, _optionsRotation.x);

            _controllerItemIndex = 3;
            RepositionMarker();
            
            StartCoroutine(DelayedStateChange(MainMenuState.Options));
        }

        public void SwitchCameraToExtras()
        {
            BackButtonA.gameObject.SetActive(true);
            BackButtonB.gameObject.SetActive(false);
            LevelSelectionScreen.gameObject.SetActive(false);
            OptionsScreen.gameObject.SetActive(false);
            ExtrasScreen.gameObject.SetActive(true);
            ModeSelectionScreen.gameObject.SetActive(false);
            AchievementsParent.SetActive(false);

            // Extras reuses the options camera position and rotation.
            MainCamera.SetTarget(_optionsPosition);
            MainCamera.SetRotation(_optionsRotation.y, _optionsRotation.x);
            
            _controllerItemIndex = 2;
            RepositionMarker();
            
            StartCoroutine(DelayedStateChange(MainMenuState.Extras));
        }

        public void SwitchCameraToModeSelectionFromMainSelection()
        {
            SwitchCameraToModeSelection(true);
        }
        public void SwitchCameraToModeSelectionFromLevelSelection()
        {
            SwitchCameraToModeSelection(false);
        }

        void SwitchCameraToModeSelection(bool fromMainSelection)
        {
            // BackButtonA marks the route from the main screen and BackButtonB the route from
            // level selection. ModeSelected reads BackButtonA to decide between a new game and
            // loading the chosen level.
            BackButtonA.gameObject.SetActive(fromMainSelection);
            BackButtonB.gameObject.SetActive(!fromMainSelection);
            LevelSelectionScreen.gameObject.SetActive(false);
            OptionsScreen.gameObject.SetActive(false);
            ExtrasScreen.gameObject.SetActive(false);
            AchievementsParent.SetActive(false);
            ModeSelectionScreen.gameObject.SetActive(true);

            MainCamera.SetTarget(_modeSelectionPosition);
            MainCamera.SetRotation(_modeSelectionRotation.y, _modeSelectionRotation.x);
            
            StartCoroutine(DelayedStateChange(MainMenuState.ModeSelection));
        }

        public void SwitchExtrasToAchievements()
        {
            ExtrasParent.SetActive(false);
            AchievementsParent.SetActive(true);
            // State changes at once here, with no delay, and the achievements screen refreshes its
            // icons and details before it takes input.
            State = MainMenuState.Achievements;
            AchievementsScreen.RefreshScreen();
        }

        public void SwitchAchievementsToExtras()
        {
            ExtrasParent.SetActive(true);
            AchievementsParent.SetActive(false);
            State = MainMenuState.Extras;
        }

        public void NewContinueClick()
        {
            // A save file, or a current level of zero or more, means there is a game to continue;
            // otherwise a new game starts by choosing a mode.
            if (LevelSerializer.SaveGameExists || GameState.CurrentLevel >= 0)
            {
                allowExitGame = false;
                StartCoroutine(FadeToLoading());
            }
            else
            {
                SwitchCameraToModeSelectionFromMainSelection();
            }
        }

        public void ModeSelected(int mode)
        {
            GameState.GameMode = mode;
            // Active only when mode selection was opened from the main screen, which starts a
            // fresh game through the intro; from level selection the chosen level is loaded
            // instead.
            if (BackButtonA.gameObject.activeInHierarchy)
            {
                allowExitGame = false;
                StartCoroutine(FadeToIntro());
            }
            else
            {
                LevelSelectionScreen.LoadSelectedLevel();
            }
        }

        IEnumerator FadeToLoading()
        {
            FadeToIntroCanvas.gameObject.SetActive(true);
            // The half-second wait lets the fade canvas show before GameManager takes over.
            yield return new WaitForSeconds(0.5f);
            GameManager.Instance.continueBtn_Click(this, null);
            yield return null;
        }

        IEnumerator FadeToIntro()
        {
            FadeToIntroCanvas.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            // The intro movie runs as its own coroutine, and newGameBtn_Click is called right
            // after starting it without waiting for it to end.
            if (GameConfig.Instance.VideoPlaybackEnabled)
            {
                _introMovie = StartCoroutine(PlayIntro());
            }
            GameManager.Instance.newGameBtn_Click(this, null);
            yield return null;
        }

        IEnumerator PlayIntro()
        {
            // Playback video
            Handheld.PlayFullScreenMovie("Intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);

            // Wait for the end of frame twice
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            Debug.Log("Video playback completed.");
        }

        #region Update

        void Update()
        {
            // Input here only applies while the main screen has focus; the sub-screens check State
            // themselves.
            if (State != MainMenuState.MainScreen) return;

            if (allowExitGame && (GameManager.Instance.Controls.Back() || Input.GetKeyDown(KeyCode.Escape)))
            {
                Application.Quit();
                return;
            }

            // Marker navigation and selection only run while a gamepad is connected; quitting
            // works with either input.
            if (!GamePadConnected) return;

            if (GameManager.Instance.Controls.Down())
            {
                _controllerItemIndex++;
                RepositionMarker();
            }

            if (GameManager.Instance.Controls.Up())
            {
                _controllerItemIndex--;
                RepositionMarker();
            }

            if (GameManager.Instance.Controls.Action())
            {
                Select();
            }
        }

        void RepositionMarker()
        {
            // Wraps both ways: any negative becomes 3, and 4 becomes 0 through the modulo. The
            // marker's y is 362 - index*253, so index 0 sits at 362 and index 3 at -397, while x
            // and z are kept.
            if (_controllerItemIndex < 0) _controllerItemIndex = 3;
            _controllerItemIndex %= 4;

            ControllerSelectedItem1.transform.localPosition = new Vector3(
                ControllerSelectedItem1.transform.localPosition.x,
                362 - _controllerItemIndex*253,
                ControllerSelectedItem1.transform.localPosition.z
            );

            ControllerSelectedItem2.transform.localPosition = new Vector3(
                ControllerSelectedItem2.transform.localPosition.x,
                362 - _controllerItemIndex*253,
                ControllerSelectedItem2.transform.localPosition.z
            );
        }

        void Select()
        {
            // Each case clicks the button under the marker. Cases 1 to 3 also schedule the
            // matching State directly, alongside whatever that button's handler does.
            switch (_controllerItemIndex)
            {
                case 0:
                    Buttons[_controllerItemIndex].onClick.Invoke();
                    break;
                case 1:
                    Buttons[_controllerItemIndex].onClick.Invoke();
                    StartCoroutine(DelayedStateChange(MainMenuState.LevelSelection));
                    break;
                case 2:
                    Buttons[_controllerItemIndex].onClick.Invoke();
                    StartCoroutine(DelayedStateChange(MainMenuState.Extras));
                    break;
                case 3:
                    Buttons[_controllerItemIndex].onClick.Invoke();
                    StartCoroutine(DelayedStateChange(MainMenuState.Options));
                    break;
            }
        }

        IEnumerator DelayedStateChange(MainMenuState mainMenuState)
        {
            // State changes 0.1 seconds after the call, so during that window the State checks
            // still see the previous screen.
            yield return new WaitForSeconds(0.1f);
            State = mainMenuState;
        }

        #endregion
    }
}
