/*
 * Runs the title-screen menu as a small state machine over five screens: main, options, audio
 * options, graphics options and level replay. Awake finds every button and label under this object
 * by name, wires click handlers and opens the main screen through SwitchMainMenuState. Each change
 * of screen goes through SwitchMainMenuState, which hides all screens, shows one, resets the
 * shared selection index and moves the camera. When a gamepad is connected, Update turns stick and
 * button input into that index, and Select, CancelMenu and HighlightMenuItem map it onto the
 * buttons of the current screen. Starting or continuing a game fades in a canvas, then hands
 * control to GameManager.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Events;
using InControl;
using UnityEngine;

#endregion

namespace Assets.Scripts.GUI
{
    public class MainMenu : GameBaseBehaviour
    {
        /// <summary>
        /// Screens the menu can show; _state holds the current one and decides how input, selection
        /// and highlighting behave.
        /// </summary>
        private enum MainManuState
        {
            MainScreen = 0,
            Options = 1,
            AudioOptions = 2,
            GraphicsOptions = 3,
            ReplayLevel = 4
        }

        /// <summary>
        /// Camera distance used on the main screen; every other screen uses CameraDistanceZoomed,
        /// so the camera moves closer on sub-screens.
        /// </summary>
        private const float CameraDistanceNormal = 11.95f;
        private const float CameraDistanceZoomed = 9f;
        /// <summary>
        /// Inspector-assigned widgets that the gamepad code clicks directly: the audio screen's
        /// volume and mute buttons, plus the bonus panel on the replay screen.
        /// </summary>
        public MainMenuBonusDisplay BonusDisplay;
        public GUIButtonLongPress SFXUp;
        public GUIButtonLongPress SFXDown;
        /// <summary>
        /// Graphics toggles; the TextMesh on the same object shows their ON/OFF state.
        /// </summary>
        private GUIButtonMenuItem _btnSpecularitySwitch;
        private GUIButtonMenuItem _btnPostprocessSwitch;
        public GUIButtonLongPress MusicUp;
        public GUIButtonLongPress MusicDown;
        public GUIButtonLongPress SFXMute;
        public GUIButtonLongPress MusicMute;

        /// <summary>
        /// Selector markers, one per screen. Only the one for the current screen is active, and
        /// only while a gamepad is connected; HighlightMenuItem moves it vertically to the focused
        /// row.
        /// </summary>
        public GameObject MainMenuItemSelector;
        public GameObject OptionsMenuItemSelector;
        public GameObject AudioOptionsMenuItemSelector;
        public GameObject GraphicsOptionsMenuItemSelector;
        public GameObject ReplayMenuItemSelector;

        /// <summary>
        /// Help hints on the audio screen: the standard hint shows on the two volume rows, the back
        /// hint on the Back row.
        /// </summary>
        public GameObject OptionsMenuHelpStd;
        public GameObject OptionsMenuHelpBack;


        /// <summary>
        /// Full-screen overlays turned on at the start of the half-second fade before loading a
        /// saved game or starting a new one.
        /// </summary>
        public Canvas FadeToLoadingCanvas;
        public Canvas FadeToIntroCanvas;
        /// <summary>
        /// Current screen. Only SwitchMainMenuState writes it, so the selector objects and visible
        /// screen stay in step with it.
        /// </summary>
        private MainManuState _state;

        /// <summary>
        /// New Game and Continue occupy the same first slot; Awake deactivates one of them
        /// depending on whether there is progress to continue.
        /// </summary>
        private GUIButtonMenuItem _btnNewGame;
        private GUIButtonMenuItem _btnContinue;
        private GUIButtonMenuItem _btnReplayLevel;
        private GUIButtonMenuItem _btnOptions;
        private GUIButtonMenuItem _btnAudioOptions;
        private GUIButtonMenuItem _btnGraphicsOptions;
        private GUIButtonMenuItem _btnExit;

        /// <summary>
        /// Replay-screen labels, filled from the level pack's active level each time that screen is
        /// entered.
        /// </summary>
        private TextMesh _levelChange;
        private GUIButtonMenuItem _replay;
        private GUIButtonMenuItem _backReplay;
        private GUIButtonMenuItem _backOptions;
        private GUIButtonMenuItem _backAudioOptions;
        private GUIButtonMenuItem _backGraphicsOptions;
        private GUIButtonMenuItem _next;
        private GUIButtonMenuItem _prev;
        private TextMesh _timeValue;
        private TextMesh _scoreValue;
        private TextMesh _sfxLevel;
        private TextMesh _musicLevel;
        private TextMesh _specularityLabel;
        private TextMesh _postprocessLabel;

        private TextMesh _labelBonuses;
        private TextMesh _specularityState;
        private TextMesh _postprocessState;

        /// <summary>
        /// Level pack singleton; its active level drives everything the replay screen shows and
        /// which scene Replay loads.
        /// </summary>
        private LevelPack _levelPack;

        private GameObject screenReplay;

        private Renderer levelThumbRenderer;

        /// <summary>
        /// Handle to the intro coroutine, kept so the cancel button can stop it in Update. Null
        /// until a new game starts with video playback enabled.
        /// </summary>
        private Coroutine _introMovie;

        /// <summary>
        /// Gamepad selection index shared by all screens and reset to 0 on every screen change. On
        /// the main screen it is left unbounded and read modulo 4; on the options screens it is
        /// folded to non-negative and read modulo 3.
        /// </summary>
        private int _menuMainSelectedItem;

        public MainMenu()
        {
        }

        /// <summary>
        /// Reads the gamepad state live from GameManager on every access, so a controller plugged
        /// in or removed mid-menu changes behaviour from the next frame.
        /// </summary>
        public static bool IsGamepadConnected
        {
            get { return GameManager.Instance.IsGamepadConnected(); }
        }

        private void Start()
        {
            // Sends the "Game_Started" analytics event with an empty payload each time this menu
            // starts.
            EventManager.FireEvent(new EventSendAnalyticsEvent(this, "Game_Started",new Dictionary<string,object>()));
        }

       
        /// <summary>
        /// Looks up all menu objects by "Screen/Child" paths and attaches handlers. Lookups must
        /// finish before SwitchMainMenuState and HighlightMenuItem run, because both touch these
        /// fields.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _levelPack = LevelPack.Instance;
            _btnNewGame = GetMenuItem("MainScreen/NewGame");
            _btnContinue = GetMenuItem("MainScreen/Continue");
            // Continue replaces New Game when either a save file exists or GameState already has a
            // current level (index 0 or above); otherwise only New Game is active.
            if (LevelSerializer.SaveGameExists || GameState.CurrentLevel >= 0)
            {
                _btnNewGame.gameObject.SetActive(false);
                _btnContinue.Enable(ClickedContinue);
            }
            else
            {
                _btnNewGame.Enable(ClickedNewGame);
                _btnContinue.gameObject.SetActive(false);
            }
            _btnReplayLevel = GetMenuItem("MainScreen/Replay");
            // Replay and the two graphics switches are always enabled. Their labels start from the
            // stored GameState values so they match the current settings.
            _btnReplayLevel.Enable(ClickedReplayLevel);

            _btnSpecularitySwitch = GetMenuItem("GraphicsOptionsScreen/SpecularitySwitch");
            _btnSpecularitySwitch.Enable(ClickedSpecularitySwitch);
            _specularityState = _btnSpecularitySwitch.gameObject.GetComponent<TextMesh>();
            _specularityState.text = (GameState.UseSpecularShaders ? "ON" : "OFF");

            _btnPostprocessSwitch = GetMenuItem("GraphicsOptionsScreen/PostprocessSwitch");
            _btnPostprocessSwitch.Enable(ClickedPostprocessSwitch);
            _postprocessState = _btnPostprocessSwitch.gameObject.GetComponent<TextMesh>();
            _postprocessState.text = (GameState.UsePostprocessEffects ? "ON" : "OFF");

            _btnOptions = GetMenuItem("MainScreen/Options");
            _btnOptions.Enable(ClickedOptions);
            _btnAudioOptions = GetMenuItem("OptionsScreen/Audio");
            _btnAudioOptions.Enable(ClickedAudioOptions);
            _btnGraphicsOptions = GetMenuItem("OptionsScreen/Graphics");
            _btnGraphicsOptions.Enable(ClickedGraphicsOptions);
            _sfxLevel = GetTextMesh("AudioOptionsScreen/SfxLevel");
            _musicLevel = GetTextMesh("AudioOptionsScreen/MusicLevel");
            
            _specularityLabel = GetTextMesh("GraphicsOptionsScreen/SpecularityLabel");
            _postprocessLabel = GetTextMesh("GraphicsOptionsScreen/PostprocessLabel");
            _btnExit = GetMenuItem("MainScreen/Exit");
            _btnExit.Enable(ClickedExit);

            // The replay screen root and thumbnail renderer are found by a recursive name search
            // instead of a path. They are toggled and retextured on every visit to that screen.
            screenReplay = FindChildRecursive("ReplayLevel").gameObject;
            levelThumbRenderer = FindChildRecursive("SquarePatch").renderer;
            // Replay, Next and Prev are not enabled here; SwitchMainMenuState enables or disables
            // them for the active level each time the replay screen opens.
            _replay = GetMenuItem("ReplayLevel/Replay");

            _backReplay = GetMenuItem("ReplayLevel/Back");
            _backReplay.Enable(ClickedBackToMenu);
            _next = GetMenuItem("ReplayLevel/Next");
            _prev = GetMenuItem("ReplayLevel/Prev");

            _levelChange = GetTextMesh("ReplayLevel/LevelName");
            _timeValue = GetTextMesh("ReplayLevel/TimeValue");
            _scoreValue = GetTextMesh("ReplayLevel/ScoreValue");
            _labelBonuses = GetTextMesh("ReplayLevel/BonusesLabel");


            // Back buttons: the options screen returns to the main screen, while audio and
            // graphics return to the options screen.
            _backOptions = GetMenuItem("OptionsScreen/Back");
            _backOptions.Enable(ClickedBackToMenu);
            _backAudioOptions = GetMenuItem("AudioOptionsScreen/Back");
            _backAudioOptions.Enable(ClickedBackToOptions);
            _backGraphicsOptions = GetMenuItem("GraphicsOptionsScreen/Back");
            _backGraphicsOptions.Enable(ClickedBackToOptions);

            // Opens the main screen, which also resets the selection to 0 and zooms the camera
            // out. The first item is then highlighted straight away when a gamepad is present.
            SwitchMainMenuState(MainManuState.MainScreen);

            if (IsGamepadConnected)
            {
                HighlightMenuItem(_menuMainSelectedItem);
            }
        }

        /// <summary>
        /// Gamepad-only input loop; with no gamepad, mouse or touch clicks on the buttons drive the
        /// menu. Confirm and cancel are handled first, and the state blocks below are separate ifs,
        /// not else-ifs. So if a click handler changes _state this frame, the new screen's block
        /// also runs in the same frame.
        /// </summary>
        private void Update()
        {
            if (!IsGamepadConnected) return;

            if (InputManager.ActiveDevice.Action1.WasPressed) Select();
            if (InputManager.ActiveDevice.Action2.WasPressed) CancelMenu();
            
            // On the main screen the index may go negative or grow without limit;
            // HighlightMenuItem and Select fold it with modulo 4. Example: pressing Up from 0
            // gives -1, which folds to 3 (Exit).
            if (_state == MainManuState.MainScreen)
            {
                if (InputManager.ActiveDevice.Direction.Down.WasPressedThreshold())
                {
                    _menuMainSelectedItem++;
                }
                if (InputManager.ActiveDevice.Direction.Up.WasPressedThreshold())
                {
                    _menuMainSelectedItem--;
                }
                HighlightMenuItem(_menuMainSelectedItem);
            }
            // On the replay screen left and right do not move a highlight: HighlightMenuItem
            // treats -1 as Prev and 1 as Next and clicks that button.
            if (_state == MainManuState.ReplayLevel)
            {
                if (InputManager.ActiveDevice.Direction.Left.WasPressedThreshold())
                {
                    HighlightMenuItem(-1);
                }
                if (InputManager.ActiveDevice.Direction.Right.WasPressedThreshold())
                {
                    HighlightMenuItem(1);
                }
            }
            if (_state == MainManuState.Options)
            {
                if (InputManager.ActiveDevice.Direction.Down.WasPressedThreshold())
                {
                    _menuMainSelectedItem++;
                }
                if (InputManager.ActiveDevice.Direction.Up.WasPressedThreshold())
                {
                    _menuMainSelectedItem--;
                }
                // Adding 3 once is enough: the index starts at 0 on this screen and changes by at
                // most one per frame, so it never drops below -1. Example: Up from 0 gives -1,
                // which becomes 2 (Back).
                if (_menuMainSelectedItem < 0) _menuMainSelectedItem += 3;
                HighlightMenuItem(_menuMainSelectedItem);
            }

            if (_state == MainManuState.AudioOptions)
            {
                if (InputManager.ActiveDevice.Direction.Down.WasPressedThreshold())
                {
                    _menuMainSelectedItem++;
                }
                if (InputManager.ActiveDevice.Direction.Up.WasPressedThreshold())
                {
                    _menuMainSelectedItem--;
                }
                if (_menuMainSelectedItem < 0) _menuMainSelectedItem += 3;

                HighlightMenuItem(_menuMainSelectedItem);
                
                // IsPressedThreshold holds while the stick stays pushed, unlike the
                // WasPressedThreshold edge used for moving between rows. Holding left or right
                // therefore clicks the volume buttons every frame. Row 0 is SFX, row 1 is music,
                // and row 2 (Back) ignores left and right.
                if (InputManager.ActiveDevice.Direction.Right.IsPressedThreshold() && _menuMainSelectedItem%3 == 0)
                {
                    SFXUp.Clicked();
                }
                else if (InputManager.ActiveDevice.Direction.Right.IsPressedThreshold() && _menuMainSelectedItem%3 == 1)
                {
                    MusicUp.Clicked();
                }
                else if (InputManager.ActiveDevice.Direction.Left.IsPressedThreshold() && _menuMainSelectedItem%3 == 0)
                {
                    SFXDown.Clicked();
                }
                else if (InputManager.ActiveDevice.Direction.Left.IsPressedThreshold() && _menuMainSelectedItem%3 == 1)
                {
                    MusicDown.Clicked();
                }
                
            }
            if (_state == MainManuState.GraphicsOptions)
            {
                if (InputManager.ActiveDevice.Direction.Down.WasPressedThreshold())
                {
                    _menuMainSelectedItem++;
                }
                if (InputManager.ActiveDevice.Direction.Up.WasPressedThreshold())
                {
                    _menuMainSelectedItem--;
                }
                if (_menuMainSelectedItem < 0) _menuMainSelectedItem += 3;

                HighlightMenuItem(_menuMainSelectedItem);
                // Right sets a graphics option ON and left sets it OFF, instead of toggling as the
                // click handlers do. Each change writes the new value to both GameState and
                // GameManager, and updates the label.
                if (InputManager.ActiveDevice.Direction.Right.IsPressedThreshold() && _menuMainSelectedItem%3 == 0)
                {
                    _specularityState.text = "ON";
                    GameState.UseSpecularShaders = GameManager.Instance.UseSpecularShaders = true;
                }
                else if (InputManager.ActiveDevice.Direction.Left.IsPressedThreshold() && _menuMainSelectedItem%3 == 0)
                {
                    _specularityState.text = "OFF";
                    GameState.UseSpecularShaders = GameManager.Instance.UseSpecularShaders = false;
                }
                if (InputManager.ActiveDevice.Direction.Right.IsPressedThreshold() && _menuMainSelectedItem%3 == 1)
                {
                    _postprocessState.text = "ON";
                    GameState.UsePostprocessEffects = GameManager.Instance.UsePostprocess = true;
                }
                else if (InputManager.ActiveDevice.Direction.Left.IsPressedThreshold() && _menuMainSelectedItem%3 == 1)
                {
                    _postprocessState.text = "OFF";
                    GameState.UsePostprocessEffects = GameManager.Instance.UsePostprocess = false;
                }
            }

            // Cancel also stops the intro coroutine if one was started. _introMovie is never
            // cleared, so later cancels call StopCoroutine on the same handle again.
            if (InputManager.ActiveDevice.Action2.WasPressed && _introMovie != null)
            {
                StopCoroutine(_introMovie);
            }
        }

        /// <summary>
        /// Confirm action: folds the shared index the same way HighlightMenuItem does and clicks
        /// the button for the focused row.
        /// </summary>
        private void Select()
        {
            switch (_state)
            {
                case MainManuState.MainScreen:
                    // Example: an index of -5 gives -5 % 4 = -1, then +4 = 3, which clicks Exit.
                    int itemIndex = _menuMainSelectedItem % 4;
                    if (itemIndex < 0) itemIndex += 4;
                    switch (itemIndex)
                    {
                        // Both buttons of the shared first slot are clicked, because Awake leaves
                        // only one of them active and enabled.
                        case 0:
                            _btnNewGame.Clicked();
                            _btnContinue.Clicked();
                            break;
                        case 1:
                            _btnReplayLevel.Clicked();
                            break;
                        case 2:
                            _btnOptions.Clicked();
                            break;
                        case 3:
                            _btnExit.Clicked();
                            break;
                    }
                    break;
                case MainManuState.Options:
                    int optionsItemIndex = _menuMainSelectedItem%3;
                    if (optionsItemIndex < 0) optionsItemIndex += 3;
                    if (optionsItemIndex == 0)
                    {
                        _btnAudioOptions.Clicked();
                    }
                    if (optionsItemIndex == 1)
                    {
                        _btnGraphicsOptions.Clicked();
                    }
                    if (optionsItemIndex == 2)
                    {
                        _backOptions.Clicked();
                    }

                    break;
                case MainManuState.AudioOptions:
                    int audioOptionsItemIndex = _menuMainSelectedItem%3;
                    if (audioOptionsItemIndex < 0) audioOptionsItemIndex += 3;
                    // On the audio and graphics screens confirm only acts on row 2 (Back). The
                    // setting rows are changed with left and right in Update instead.
                    if (audioOptionsItemIndex == 2)
                    {
                        _backAudioOptions.Clicked();
                    }
                    break;
                case MainManuState.GraphicsOptions:
                    int graphicsOptionsItemIndex = _menuMainSelectedItem%3;
                    if (graphicsOptionsItemIndex < 0) graphicsOptionsItemIndex += 3;
                    if (graphicsOptionsItemIndex == 2)
                    {
                        _backGraphicsOptions.Clicked();
                    }

                    break;
                case MainManuState.ReplayLevel:
                    // Confirm on the replay screen clicks Replay. That button is disabled when the
                    // active level is locked.
                    _replay.Clicked();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Cancel action. It goes back one screen, except on the main screen, where it only moves
        /// the index to 3 so Update highlights Exit next frame. On the audio screen it toggles mute
        /// for the focused volume row.
        /// </summary>
        private void CancelMenu()
        {
            switch (_state)
            {
                case MainManuState.MainScreen:
                    _menuMainSelectedItem = 3;
                    break;
                case MainManuState.Options:
                    _backOptions.Clicked();
                    break;
                case MainManuState.AudioOptions:
                    // Uses % 3 without folding; Update keeps the index non-negative on this
                    // screen, so rows 0 and 1 match SFX and music, and row 2 does nothing.
                    if (_menuMainSelectedItem%3 == 0)
                    {
                        SFXMute.Clicked();
                    }
                    if (_menuMainSelectedItem%3 == 1)
                    {
                        MusicMute.Clicked();
                    }
                    break;
                case MainManuState.GraphicsOptions:
                    _backGraphicsOptions.Clicked();
                    break;
                case MainManuState.ReplayLevel:
                    _backReplay.Clicked();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Shows gamepad focus. It resets every item on the current screen to white, paints the
        /// focused one orange, and moves that screen's selector to a fixed height for the row,
        /// keeping x and z. On the replay screen it clicks Next or Prev instead.
        /// </summary>
        private void HighlightMenuItem(int index)
        {
            if(!IsGamepadConnected) return;

            Color activeItemColor = new Color32(247, 155, 29, 255);
            switch (_state)
            {
                case MainManuState.MainScreen:
                    int itemIndex = index % 4;
                    if (itemIndex < 0) itemIndex += 4;

                    // The colour reset assumes each button object carries its own TextMesh, the
                    // same one that GetComponent returns below.
                    _btnContinue.GetComponent<TextMesh>().color = Color.white;
                    _btnNewGame.GetComponent<TextMesh>().color = Color.white;
                    _btnReplayLevel.GetComponent<TextMesh>().color = Color.white;
                    _btnOptions.GetComponent<TextMesh>().color = Color.white;
                    _btnExit.GetComponent<TextMesh>().color = Color.white;


                    if (itemIndex == 0)
                    {
                        _btnNewGame.GetComponent<TextMesh>().color = activeItemColor;
                        _btnContinue.GetComponent<TextMesh>().color = activeItemColor;
                        MainMenuItemSelector.transform.position = new Vector3(MainMenuItemSelector.transform.position
                            .x, 6.176f, MainMenuItemSelector.transform.position.z);
                    }
                    if (itemIndex == 1)
                    {
                        _btnReplayLevel.GetComponent<TextMesh>().color = activeItemColor;
                        MainMenuItemSelector.transform.position = new Vector3(MainMenuItemSelector.transform.position
                            .x, 5.463f, MainMenuItemSelector.transform.position.z);
                    }
                    if (itemIndex == 2)
                    {
                        _btnOptions.GetComponent<TextMesh>().color = activeItemColor;
                        MainMenuItemSelector.transform.position = new Vector3(MainMenuItemSelector.transform.position
                            .x, 4.756f, MainMenuItemSelector.transform.position.z);
                    }
                    if (itemIndex == 3)
                    {
                        _btnExit.GetComponent<TextMesh>().color = activeItemColor;
                        MainMenuItemSelector.transform.position = new Vector3(MainMenuItemSelector.transform.position
                            .x, 4.026f, MainMenuItemSelector.transform.position.z);
                    }
                    break;
                case MainManuState.Options:
                    int optionsItemIndex = index % 3;
                    if (optionsItemIndex < 0) optionsItemIndex += 3;

                    _btnAudioOptions.GetComponent<TextMesh>().color = Color.white;
                    _btnGraphicsOptions.GetComponent<TextMesh>().color = Color.white;
                    _backOptions.GetComponent<TextMesh>().color = Color.white;


                    if (optionsItemIndex == 0)
                    {
                        _btnAudioOptions.GetComponent<TextMesh>().color = activeItemColor;
                        OptionsMenuItemSelector.transform.position = new Vector3(OptionsMenuItemSelector.transform.position.x, 6.15f, OptionsMenuItemSelector.transform.position.z);
                    }
                    if (optionsItemIndex == 1)
                    {
                        _btnGraphicsOptions.GetComponent<TextMesh>().color = activeItemColor;
                        OptionsMenuItemSelector.transform.position = new Vector3(OptionsMenuItemSelector.transform.position.x, 5.44f, OptionsMenuItemSelector.transform.position.z);
                    }
                    if (optionsItemIndex == 2)
                    {
                        _backOptions.GetComponent<TextMesh>().color = activeItemColor;
                        OptionsMenuItemSelector.transform.position = new Vector3(OptionsMenuItemSelector.transform.position.x, 3.933f, OptionsMenuItemSelector.transform.position.z);
                    }
                    break;
                case MainManuState.AudioOptions:
                    int audioOptionsItemIndex = index % 3;
                    if (audioOptionsItemIndex < 0) audioOptionsItemIndex += 3;
                    _musicLevel.color = Color.white;
                    _sfxLevel.color = Color.white;
                    _backAudioOptions.GetComponent<TextMesh>().color = Color.white;

                    // Both help hints are turned off first, so exactly one is visible for
                    // whichever row is focused.
                    OptionsMenuHelpStd.SetActive(false);
                    OptionsMenuHelpBack.SetActive(false);

                    if (audioOptionsItemIndex == 0)
                    {
                        _sfxLevel.color = activeItemColor;
                        OptionsMenuHelpStd.SetActive(true);
                        AudioOptionsMenuItemSelector.transform.position = new Vector3(AudioOptionsMenuItemSelector.transform.position.x, 6.671f, AudioOptionsMenuItemSelector.transform.position.z);
                    }
                    if (audioOptionsItemIndex == 1)
                    {
                        _musicLevel.color = activeItemColor;
                        OptionsMenuHelpStd.SetActive(true);
                        AudioOptionsMenuItemSelector.transform.position = new Vector3(AudioOptionsMenuItemSelector.transform.position.x, 5.294f, AudioOptionsMenuItemSelector.transform.position.z);
                    }
                    if (audioOptionsItemIndex == 2)
                    {
                        _backAudioOptions.GetComponent<TextMesh>().color = activeItemColor;
                        OptionsMenuHelpBack.SetActive(true);
                        AudioOptionsMenuItemSelector.transform.position = new Vector3(AudioOptionsMenuItemSelector.transform.position.x, 3.933f, AudioOptionsMenuItemSelector.transform.position.z);
                    }
                    break;
                case MainManuState.GraphicsOptions:
                    int graphicsOptionsItemIndex = index % 3;
                    if (graphicsOptionsItemIndex < 0) graphicsOptionsItemIndex += 3;
                    _specularityLabel.color = Color.white;
                    _postprocessLabel.color = Color.white;
                    _backGraphicsOptions.GetComponent<TextMesh>().color = Color.white;

                    if (graphicsOptionsItemIndex == 0)
                    {
                        _specularityLabel.color = activeItemColor;
                        GraphicsOptionsMenuItemSelector.transform.position = new Vector3(GraphicsOptionsMenuItemSelector.transform.position.x, 6.671f, GraphicsOptionsMenuItemSelector.transform.position.z);
                    }
                    if (graphicsOptionsItemIndex == 1)
                    {
                        _postprocessLabel.color = activeItemColor;
                        GraphicsOptionsMenuItemSelector.transform.position = new Vector3(GraphicsOptionsMenuItemSelector.transform.position.x, 5.294f, GraphicsOptionsMenuItemSelector.transform.position.z);
                    }
                    if (graphicsOptionsItemIndex == 2)
                    {
                        _backGraphicsOptions.GetComponent<TextMesh>().color = activeItemColor;
                        GraphicsOptionsMenuItemSelector.transform.position = new Vector3(GraphicsOptionsMenuItemSelector.transform.position.x, 3.933f, GraphicsOptionsMenuItemSelector.transform.position.z);
                    }
                    break;
                case MainManuState.ReplayLevel:
                    // Any positive index means Next; zero or negative means Prev.
                    if (index > 0)
                    {
                        _next.Clicked();
                    }
                    else
                    {
                        _prev.Clicked();
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }


        /// <summary>
        /// Resolves a path of the form "Parent/Child" under this transform. Only the first two
        /// segments are used, so deeper paths are not supported; a path without "/" is looked up
        /// directly. The button component on the found object is returned.
        /// </summary>
        private GUIButtonMenuItem GetMenuItem(string path)
        {
            if (path.Contains("/"))
            {
                return Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, path.Split('/')[0]), path.Split('/')[1]).GetComponent<GUIButtonMenuItem>();
            }
            return Radical.FindChildIncludingDeactivated(transform, path).GetComponent<GUIButtonMenuItem>();
        }

        /// <summary>
        /// Same lookup as GetMenuItem, but returns the TextMesh on the found object.
        /// </summary>
        private TextMesh GetTextMesh(string path)
        {
            if (path.Contains("/"))
            {
                return Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, path.Split('/')[0]), path.Split('/')[1]).GetComponent<TextMesh>();
            }
            return Radical.FindChildIncludingDeactivated(transform, path).GetComponent<TextMesh>();
        }

        /// <summary>
        /// Central screen switch. It sets the selector markers, resets the selection to 0, stores
        /// the new state, hides every screen and the bonus panel, then shows and fills only the
        /// target screen. Called again with ReplayLevel, it refreshes that screen for the new
        /// active level.
        /// </summary>
        private void SwitchMainMenuState(MainManuState newState)
        {
            MainMenuItemSelector.SetActive(IsGamepadConnected && newState == MainManuState.MainScreen);
            OptionsMenuItemSelector.SetActive(IsGamepadConnected && newState == MainManuState.Options);
            AudioOptionsMenuItemSelector.SetActive(IsGamepadConnected && newState == MainManuState.AudioOptions);
            GraphicsOptionsMenuItemSelector.SetActive(IsGamepadConnected && newState == MainManuState.GraphicsOptions);
            ReplayMenuItemSelector.SetActive(IsGamepadConnected && newState == MainManuState.ReplayLevel);

            // Resetting the index here means every screen opens with its first row focused.
            // Leaving the audio screen by cancel-mute does not happen, since mute stays on the
            // same screen.
            _menuMainSelectedItem = 0;

            _state = newState;
            Radical.FindChildIncludingDeactivated(transform, "MainScreen").gameObject.SetActive(false);
            Radical.FindChildIncludingDeactivated(transform, "OptionsScreen").gameObject.SetActive(false);
            Radical.FindChildIncludingDeactivated(transform, "AudioOptionsScreen").gameObject.SetActive(false);
            Radical.FindChildIncludingDeactivated(transform, "GraphicsOptionsScreen").gameObject.SetActive(false);
            screenReplay.SetActive(false);
            BonusDisplay.DisableDisplay();

            switch (_state)
            {
                case MainManuState.MainScreen:
                    Radical.FindChildIncludingDeactivated(transform, "MainScreen").gameObject.SetActive(true);
                    ZoomCameraOut();
                    break;
                case MainManuState.Options:
                    Radical.FindChildIncludingDeactivated(transform, "OptionsScreen").gameObject.SetActive(true);

                    ZoomCameraIn();
                    break;
                case MainManuState.AudioOptions:
                    Radical.FindChildIncludingDeactivated(transform, "AudioOptionsScreen").gameObject.SetActive(true);

                    ZoomCameraIn();
                    break;
                case MainManuState.GraphicsOptions:
                    Radical.FindChildIncludingDeactivated(transform, "GraphicsOptionsScreen").gameObject.SetActive(true);

                    ZoomCameraIn();
                    break;

                case MainManuState.ReplayLevel:
                    screenReplay.SetActive(true);
                    // Replay loads the active level's scene only if that level is unlocked;
                    // otherwise the button is disabled. The lambda reads the active level when
                    // clicked, not when created.
                    if (_levelPack.IsActiveLevelUnlocked())
                        _replay.Enable(delegate
                        {
                            GameManager.Instance.LoadLevel(_levelPack.GetActiveLevelSceneIndex(), true);
                        });
                    else
                        _replay.Disable();

                    TimeSpan timeValue = _levelPack.GetActiveLevelBestTime();
                    // Minutes, Seconds and Milliseconds are TimeSpan components, so hours are
                    // dropped and milliseconds are cut to hundredths. Example: 1 min 5.437 s shows
                    // as "01:05.43".
                    _timeValue.text = string.Format("{0:00}:{1:00}.{2:00}", timeValue.Minutes, timeValue.Seconds, timeValue.Milliseconds / 10);

                    int scoreValue = _levelPack.GetActiveLevelBestScore();
                    // Groups thousands using the current culture, for example 1234567 becomes
                    // "1,234,567" with an English culture.
                    _scoreValue.text = scoreValue.ToString("#,##0");

                    _levelChange.gameObject.GetComponent<TextMesh>().text = Language.Get(_levelPack.GetActiveLevelID());
                    levelThumbRenderer.material = _levelPack.GetActiveLevelMaterial();
                    // Next and Prev switch the active level in the pack, then re-enter this state,
                    // so every label, the thumbnail and the buttons are rebuilt for the new level.
                    // Each is disabled at the end of the level list.
                    if (_levelPack.NextLevelAvailable())
                        _next.Enable(delegate(object o, EventArgs args)
                        {
                            _levelPack.TrySwitchToNextLevel();
                            SwitchMainMenuState(MainManuState.ReplayLevel);
                        });
                    else
                        _next.Disable();

                    if (_levelPack.PrevLevelAvailable())
                        _prev.Enable(delegate(object o, EventArgs args)
                        {
                            _levelPack.TrySwitchToPreviousLevel();
                            SwitchMainMenuState(MainManuState.ReplayLevel);
                        });
                    else
                        _prev.Disable();

                    LevelBonusesState bonusesState = _levelPack.GetActiveLevelBonusesState();
                    // With no bonuses the "Bonuses" label's renderer is turned off along with the
                    // panel; otherwise the panel is filled from the level's bonus state.
                    if (bonusesState.Count == 0)
                    {
                        _labelBonuses.GetComponent<MeshRenderer>().enabled = false;
                        BonusDisplay.DisableDisplay();
                    }
                    else
                    {
                        _labelBonuses.GetComponent<MeshRenderer>().enabled = true;
                        BonusDisplay.EnableDisplay(bonusesState);
                        
                    }

                    ZoomCameraIn();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Does nothing if GameManager has no active camera yet, for example before one has been
        /// assigned.
        /// </summary>
        private void ZoomCameraIn()
        {
            if (GameManager.Instance.ActiveCamera != null)
            {
                GameManager.Instance.ActiveCamera.SetDistance(CameraDistanceZoomed);
            }
                
        }

        private void ZoomCameraOut()
        {
            if (GameManager.Instance.ActiveCamera != null)
            {
                GameManager.Instance.ActiveCamera.SetDistance(CameraDistanceNormal);
            }
        }

        /// <summary>
        /// Continue does not load immediately; FadeToLoading shows the overlay first, then calls
        /// GameManager.
        /// </summary>
        private void ClickedContinue(object arg1, EventArgs arg2)
        {
            StartCoroutine(FadeToLoading());
        }

        private void ClickedSpecularitySwitch(object arg1, EventArgs arg2)
        {
            // Flips the stored setting and copies it to GameManager in one chained assignment,
            // then rewrites the label from the stored value.
            GameManager.Instance.UseSpecularShaders = GameState.UseSpecularShaders = !GameState.UseSpecularShaders;

            _specularityState.text = (GameState.UseSpecularShaders ? "ON" : "OFF");
        }

        private void ClickedPostprocessSwitch(object arg1, EventArgs arg2)
        {
            GameManager.Instance.UsePostprocess = GameState.UsePostprocessEffects = !GameState.UsePostprocessEffects;
            _postprocessState.text = (GameState.UsePostprocessEffects ? "ON" : "OFF");
        }


        /// <summary>
        /// Shows the loading overlay, waits half a second of scaled game time, then asks
        /// GameManager to continue the saved game.
        /// </summary>
        private IEnumerator FadeToLoading()
        {
            FadeToLoadingCanvas.gameObject.SetActive(true);
            yield return new WaitForSeconds(.5f);
            Singleton<GameManager>.Instance.continueBtn_Click(this, null);
            yield return null;
        }

        /// <summary>
        /// Same fade as FadeToLoading, but for a new game. If video playback is enabled in
        /// GameConfig, the intro coroutine starts first. The new-game call follows in the same
        /// frame, without waiting for the intro to end.
        /// </summary>
        private IEnumerator FadeToIntro()
        {
            FadeToIntroCanvas.gameObject.SetActive(true);
            yield return new WaitForSeconds(.5f);
            if (GameConfig.Instance.VideoPlaybackEnabled)
            {
                _introMovie = StartCoroutine(PlayIntro());
            }
            Singleton<GameManager>.Instance.newGameBtn_Click(this, null);
            yield return null;
        }

        /// <summary>
        /// Starts the intro movie in full screen, letterboxed on black and cancellable by input. It
        /// then waits two end-of-frame points before logging, which is all that happens between the
        /// call and the log message.
        /// </summary>
        private IEnumerator PlayIntro()
        {
             Handheld.PlayFullScreenMovie("Intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            Debug.Log("Video playback completed.");
        }

        /// <summary>
        /// The handlers below take the (sender, EventArgs) signature that the buttons' Enable
        /// expects, and each only switches screen or forwards to GameManager.
        /// </summary>
        private void ClickedOptions(object arg1, EventArgs arg2)
        {
            SwitchMainMenuState(MainManuState.Options);
        }

        private void ClickedAudioOptions(object arg1, EventArgs arg2)
        {
            SwitchMainMenuState(MainManuState.AudioOptions);
        }

        private void ClickedGraphicsOptions(object arg1, EventArgs arg2)
        {
            SwitchMainMenuState(MainManuState.GraphicsOptions);
        }

        private void ClickedExit(object arg1, EventArgs arg2)
        {
            Singleton<GameManager>.Instance.quitBtn_Click(this, null);
        }

        private void ClickedNewGame(object arg1, EventArgs arg2)
        {
            StartCoroutine(FadeToIntro());
        }

        private void ClickedReplayLevel(object arg1, EventArgs arg2)
        {
            SwitchMainMenuState(MainManuState.ReplayLevel);
        }

        private void ClickedBackToMenu(object arg1, EventArgs arg2)
        {
            SwitchMainMenuState(MainManuState.MainScreen);
        }

        private void ClickedBackToOptions(object arg1, EventArgs arg2)
        {
            SwitchMainMenuState(MainManuState.Options);
        }

        private void OnDestroy()
        {
        }
    }
}
