/*
 * Runs the in-game menu overlay in five layouts: the normal pause menu, game over, options, a
 * demo-finished purchase prompt and an ads prompt. Awake finds every button by fixed child names
 * under group objects and wires click handlers, then hides the overlay until a DisplayMenuEvent
 * reaches DisplayMenuEventHandler. That handler pauses the game, captures input for this object,
 * hides the groups that do not belong to the requested layout and picks a starting selection.
 * Update then moves an integer selection with the controls, maps it to a button through
 * HighlightSelection and GetSelectionButton, and runs the ads countdown that clicks Watch Ad by
 * itself. Handlers release captured input before leaving or switching layout, because
 * DisplayMenuEventHandler ignores events while this menu still holds input.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Events;
using Assets.Scripts.Managers;
using Prime31;
using UnityEngine;
using UnityEngine.Advertisements;

namespace Assets.Scripts.GUI
{
    /// <summary>
    /// The selection index, the per-layout button order in HighlightSelection and
    /// GetSelectionButton, and the maxOptions values in Update describe the same lists, so a button
    /// added to one of them must be added to all three.
    /// </summary>
    public class MenuInGame : GameBaseBehaviour
    {
        /// <summary>
        /// Turned on only while a menu is shown and the GameManager reports UsePostprocess; every
        /// path that leaves the menu turns it off again.
        /// </summary>
        public GlowEffect Glow;

        /// <summary>
        /// Marker moved next to the highlighted button; it is shown only while a gamepad is
        /// connected, checked in Awake and again each time a menu is displayed.
        /// </summary>
        public GameObject SelectionMark;

        /// <summary>
        /// Buttons under the TextsGameOver group, shared by the normal pause menu and the game-over
        /// layout, in selection order Resume 0, Reload 1, Restart 2, Leaderboards 3, Options 4,
        /// Exit 5.
        /// </summary>
        private GUIButtonMenuItem _btnRestartLevel;

        private GUIButtonMenuItem _btnExitToMenu;

        private GUIButtonMenuItem _btnReloadSavepoint;

        private GUIButtonMenuItem _btnResumeGame;

        private GUIButtonMenuItem _btnOptions;

        private GUIButtonMenuItem _btnLeaderboards;

        // purchase menu
        private GUIButtonMenuItem _btnPurchase;
        /// <summary>
        /// These two get their click handlers only when the DemoFinished layout is displayed, not
        /// in Awake.
        /// </summary>
        private GUIButtonMenuItem _btnExitToMenuPurchase;

        // ad menu
        private GUIButtonMenuItem _btnWatchAd;
        private GUIButtonMenuItem _btnRemoveAds;
        /// <summary>
        /// Selection order in the ads layout is Watch Ad 0, Remove Ads 1, this button 2, Exit 3.
        /// </summary>
        private GUIButtonMenuItem _btnUnlockLevels;
        private GUIButtonMenuItem _btnExitToMenuAds;

        // options
        private GUIButtonMenuItem _btnSfxLabel;
        /// <summary>
        /// The two labels are the selectable rows of the options layout (SFX 0, Music 1, Back 2);
        /// the volume change itself goes through the long-press buttons below.
        /// </summary>
        private GUIButtonMenuItem _btnMusicLabel;
        /// <summary>
        /// Found with GetComponentInChildren under the named objects, and driven from the
        /// controller in Update by passing them Gesture objects instead of real touches.
        /// </summary>
        private GUIButtonLongPress _musicUp;
        private GUIButtonLongPress _musicDown;
        private GUIButtonLongPress _SFXUp;
        private GUIButtonLongPress _SFXDown;

        private TextMesh _levelName;
        /// <summary>
        /// Text showing the seconds left before the ads layout clicks Watch Ad by itself, for
        /// example "[3.2]".
        /// </summary>
        private TextMesh _adsCountdown;

        private GUIButtonMenuItem _btnOptionsBack;

        /// <summary>
        /// Index of the highlighted row in the current layout; its meaning changes with
        /// _currentMenuType.
        /// </summary>
        private int selection;

        /// <summary>
        /// Set when a menu is displayed and cleared at the end of every Update, so a Cancel or Back
        /// that is still reported in the first Update after opening does not resume or leave the
        /// menu at once.
        /// </summary>
        private bool blockBackButton;
        /// <summary>
        /// Remembers that a direction was held on an options row, so the long-press buttons get a
        /// TouchEnd gesture once no handled input is reported in a frame.
        /// </summary>
        private bool controllerPressed;

        /// <summary>
        /// Chooses which button list, highlight branch and maxOptions apply; set only in
        /// DisplayMenuEventHandler.
        /// </summary>
        private MenuInGameType _currentMenuType;

        /// <summary>
        /// Seconds left in the ads countdown, lowered each Update by CustomTime.guiDeltaTime.
        /// </summary>
        private float _countdown;
        /// <summary>
        /// The countdown runs and its text is visible only while this is true; every user action in
        /// the ads layout clears it and hides the text.
        /// </summary>
        private bool _countDownRunning;


        /// <summary>
        /// Resolves all widgets once, while the hierarchy is active, and leaves the overlay hidden
        /// until a DisplayMenuEvent arrives.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Glow.enabled = false;

            // Children are activated for the lookups below and deactivated again at the end of
            // Awake.
            Radical.ActivateChildren(this);


            // Each lookup goes first to a group object (TextsHeaderFooter, TextsGameOver,
            // TextsDemoOver, TextsAds, TextsOptions) and then to a named child, so these strings
            // must match the scene hierarchy exactly.
            _levelName = Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, "TextsHeaderFooter"), "HeaderLevelName").GetComponent<TextMesh>();

            _btnRestartLevel = Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, "TextsGameOver"), "RestartLevel").GetComponent<GUIButtonMenuItem>();
            _btnRestartLevel.Enable(RestartLevel);

            _btnLeaderboards = Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, "TextsGameOver"), "ShowLeaderboards").GetComponent<GUIButtonMenuItem>();
            _btnLeaderboards.Enable(ShowLeaderboards);

            _btnOptions = Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, "TextsGameOver"), "Options").GetComponent<GUIButtonMenuItem>();
            _btnOptions.Enable(Options);

            _btnExitToMenu = Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, "TextsGameOver"), "ExitToMenu").GetComponent<GUIButtonMenuItem>();
            _btnExitToMenu.Enable(ExitToMenu);

            _btnReloadSavepoint = Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, "TextsGameOver"), "ReloadLastSavepoint").GetComponent<GUIButtonMenuItem>();
            // Disabled here; DisplayMenuEventHandler enables it per display when a save exists.
            _btnReloadSavepoint.Disable();

            _btnResumeGame = Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, "TextsGameOver"), "ResumeGame").GetComponent<GUIButtonMenuItem>();
            _btnResumeGame.Enable(ResumeGame);

            _btnPurchase = Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, "TextsDemoOver"), "PurchaseButton").GetComponent<GUIButtonMenuItem>();

            _btnExitToMenuPurchase = Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, "TextsDemoOver"), "ExitToMenu").GetComponent<GUIButtonMenuItem>();

            _btnWatchAd = Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, "TextsAds"), "WatchAd").GetComponent<GUIButtonMenuItem>();
            _adsCountdown = Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, "TextsAds"), "WatchAdCountdown").GetComponent<TextMesh>();
            _btnRemoveAds = Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, "TextsAds"), "RemoveAds").GetComponent<GUIButtonMenuItem>();
            _btnUnlockLevels = Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, "TextsAds"), "UnlockAndRemove").GetComponent<GUIButtonMenuItem>();
            _btnExitToMenuAds = Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, "TextsAds"), "ExitToMenu").GetComponent<GUIButtonMenuItem>();
            // Remove Ads and the unlock button start different purchases; Exit uses the same
            // ExitToMenu handler as the pause menu.
            _btnWatchAd.Enable(WatchAd);
            _btnRemoveAds.Enable(UnlockAds);
            _btnUnlockLevels.Enable(UnlockLevelsAndAds);
            _btnExitToMenuAds.Enable(ExitToMenu);


            _btnSfxLabel = Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, "TextsOptions"), "SfxLevel").GetComponent<GUIButtonMenuItem>();
            _btnMusicLabel = Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, "TextsOptions"), "MusicLevel").GetComponent<GUIButtonMenuItem>();
            // The up and down controls are long-press components found below the named objects,
            // not menu items, so they are not part of the selection order.
            _musicUp = Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, "TextsOptions"), "MusicUp").gameObject.GetComponentInChildren<GUIButtonLongPress>();
            _musicDown = Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, "TextsOptions"), "MusicDown").gameObject.GetComponentInChildren<GUIButtonLongPress>();
            _SFXUp = Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, "TextsOptions"), "SfxUp").gameObject.GetComponentInChildren<GUIButtonLongPress>();
            _SFXDown = Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, "TextsOptions"), "SfxDown").gameObject.GetComponentInChildren<GUIButtonLongPress>();
            _btnOptionsBack = Radical.FindChildIncludingDeactivated(Radical.FindChildIncludingDeactivated(transform, "TextsOptions"), "Back").gameObject.GetComponent<GUIButtonMenuItem>();
            // Saving comes first, then input is released; without the release
            // DisplayMenuEventHandler would return early because this menu still holds input, and
            // the pause menu would not come back.
            _btnOptionsBack.Enable((s, e) =>
                {
                    GameState.SaveData();
                    Singleton<GameManager>.Instance.ReleaseInput();
                    DisplayMenuEventHandler(new DisplayMenuEvent(this, MenuInGameType.InGamemenu));
                }
            );


            // Leaves every group hidden, so nothing shows until DisplayMenuEventHandler activates
            // the children again.
            Radical.DeactivateChildren(this);

            SelectionMark.gameObject.SetActive(Singleton<GameManager>.Instance.GamepadConnected);
        }

        /// <summary>
        /// Menus open only through the DisplayMenuEvent registered here; OnDestroy removes it
        /// again.
        /// </summary>
        private void Start()
        {
            EventManager.Register<DisplayMenuEvent>(DisplayMenuEventHandler);

            // The purchase callback is hooked up only if the store is already initialized when
            // Start runs.
            if (Soomla.Store.SoomlaStore.Initialized)
            {
                Soomla.Store.StoreEvents.OnItemPurchased += OnSoomlaItemPurchased;
            }
        }

        private void OnDestroy()
        {
            EventManager.Unregister<DisplayMenuEvent>(DisplayMenuEventHandler);

            if (Soomla.Store.SoomlaStore.Initialized)
            {
                Soomla.Store.StoreEvents.OnItemPurchased -= OnSoomlaItemPurchased;
            }
        }

        /// <summary>
        /// After any completed store purchase the level starts over: from the saved game if one
        /// exists, otherwise from its beginning.
        /// </summary>
        private void OnSoomlaItemPurchased(Soomla.Store.PurchasableVirtualItem item, string custom)
        {
            if (LevelSerializer.SaveGameExists)
            {
                ReloadLastSavepoint(null, null);
            }
            else
            {
                RestartLevel(null, null);
            }
        }

        /// <summary>
        /// Undoes what DisplayMenuEventHandler set up: releases input, unmutes music, clears
        /// MenuDisplayed, turns off the glow, unpauses and hides the overlay.
        /// </summary>
        private void ResumeGame(object sender, EventArgs args)
        {
            Singleton<GameManager>.Instance.ReleaseInput();
            Singleton<MusicManager>.Instance.Unmute();
            Singleton<GameManager>.Instance.MenuDisplayed = false;
            Glow.enabled = false;
            Singleton<GameManager>.Instance.UnpauseGame();
            Radical.DeactivateChildren(this);
        }

        /// <summary>
        /// Hands control to GameManager.LoadSavedGame after clearing the menu flag and glow; it
        /// does not unpause or hide the overlay itself.
        /// </summary>
        private void ReloadLastSavepoint(object sender, EventArgs args)
        {
            Singleton<GameManager>.Instance.ReleaseInput();
            Singleton<GameManager>.Instance.MenuDisplayed = false;
            Glow.enabled = false;
            Singleton<GameManager>.Instance.LoadSavedGame();
        }

        /// <summary>
        /// Releasing input first is needed so the DisplayMenuEventHandler call below is not
        /// ignored, which lets this menu switch itself to the options layout.
        /// </summary>
        private void Options(object sender, EventArgs arg)
        {
            Singleton<GameManager>.Instance.ReleaseInput();
            DisplayMenuEventHandler(new DisplayMenuEvent(this, MenuInGameType.Options));
        }

        /// <summary>
        /// Starts authentication when not signed in, then asks for the leaderboards in the same
        /// call.
        /// </summary>
        private void ShowLeaderboards(object sender, EventArgs arg)
        {
            if (!PlayGameServices.isSignedIn())
            {
                PlayGameServices.authenticate();
            }

            PlayGameServices.showLeaderboards();
        }

        /// <summary>
        /// Exit used by the pause menu, the demo-finished prompt and the ads prompt.
        /// </summary>
        private void ExitToMenu(object sender, EventArgs args)
        {
            // The analytics level is 1-based and sent as a string; for example CurrentLevelIndex 0
            // is sent as "1".
            EventManager.FireEvent(new EventSendAnalyticsEvent(this, ServicesManager.AnalyticsEvent.Game_InGameMenu_ExitToMainMenu, new Dictionary<string, object> { { "Level", "" + (Singleton<GameManager>.Instance.CurrentLevelIndex + 1)} }));
            Singleton<GameManager>.Instance.ReleaseInput();
            Singleton<GameManager>.Instance.MenuDisplayed = false;
            Glow.enabled = false;
            Singleton<GameManager>.Instance.ExitToMenu();
        }

        /// <summary>
        /// Handler for the demo-finished Purchase button; it stops the countdown display before
        /// starting the more-levels purchase.
        /// </summary>
        private void Purchase(object sender, EventArgs args)
        {
            // hide countdown
            if (_countDownRunning)
            {
                _countDownRunning = false;
                _adsCountdown.gameObject.SetActive(_countDownRunning);
            }
            SellerioStoreHandler.PurchaseMoreLevels();
        }

        /// <summary>
        /// Clears the menu state and unpauses before RestartCurrentLevel, so the restarted level
        /// does not begin paused or with the overlay visible.
        /// </summary>
        private void RestartLevel(object sender, EventArgs args)
        {
            Singleton<GameManager>.Instance.ReleaseInput();
            Singleton<GameManager>.Instance.MenuDisplayed = false;
            Glow.enabled = false;
            Singleton<GameManager>.Instance.UnpauseGame();
            Radical.DeactivateChildren(this);
            Singleton<GameManager>.Instance.RestartCurrentLevel();
        }

        /// <summary>
        /// Runs from the button and also from Update when the ads countdown reaches zero.
        /// </summary>
        private void WatchAd(object sender, EventArgs args)
        {
            // hide countdown
            if (_countDownRunning)
            {
                _countDownRunning = false;
                _adsCountdown.gameObject.SetActive(_countDownRunning);
            }

            // Returns once the countdown is hidden, leaving the menu open, when removing ads has
            // been bought.
            if (SellerioStoreHandler.IsRemoveAdsPurchased())
                return;

            Singleton<GameManager>.Instance.MenuDisplayed = false;
            Glow.enabled = false;
            // Time is frozen and music stopped and muted while the ad plays; GameManager.AfterAd
            // is given to AdsManager.ShowAd to run after it.
            Time.timeScale = 0f;
            Singleton<MusicManager>.Instance.Stop();
            Singleton<MusicManager>.Instance.Mute();
            AdsManager.ShowAd(Singleton<GameManager>.Instance.AfterAd);
        }

        /// <summary>
        /// Starts the remove-ads purchase; completion is handled in OnSoomlaItemPurchased.
        /// </summary>
        private void UnlockAds(object sender, EventArgs args)
        {
            // hide countdown
            if (_countDownRunning)
            {
                _countDownRunning = false;
                _adsCountdown.gameObject.SetActive(_countDownRunning);
            }
            SellerioStoreHandler.PurchaseRemoveAds();
        }

        /// <summary>
        /// Starts the same more-levels purchase as the demo-finished Purchase button.
        /// </summary>
        private void UnlockLevelsAndAds(object sender, EventArgs args)
        {
            // hide countdown
            if (_countDownRunning)
            {
                _countDownRunning = false;
                _adsCountdown.gameObject.SetActive(_countDownRunning);
            }
            SellerioStoreHandler.PurchaseMoreLevels();
        }

        /// <summary>
        /// Central entry point for showing any layout, used by the registered event and directly by
        /// Options and the options Back button.
        /// </summary>
        private void DisplayMenuEventHandler(DisplayMenuEvent data)
        {
            // current context is already the menu
            if (Singleton<GameManager>.Instance.GetCapturedInput(false) == this)
                return;

            // Menu state is set before the layout is chosen, so an unknown menu type still leaves
            // the game paused and input captured when the default case throws.
            Singleton<GameManager>.Instance.MenuDisplayed = true;

            if (Singleton<GameManager>.Instance.UsePostprocess)
                Glow.enabled = true;

            Singleton<GameManager>.Instance.PauseGame();
            Radical.ActivateChildren(this);
            SelectionMark.gameObject.SetActive(Singleton<GameManager>.Instance.GamepadConnected);

            Singleton<MusicManager>.Instance.Mute();

            // Game mode 0, 1 and 2 map to language keys; any other mode leaves the text empty, so
            // the header ends with " - ".
            string gameModeText = string.Empty;
            switch (GameState.GameMode)
            {
                case 0:
                    gameModeText = Language.Get("MAINMENU_NORMALMODE");
                    break;
                case 1:
                    gameModeText = Language.Get("MAINMENU_HARDCOREMODE");
                    break;
                case 2:
                    gameModeText = Language.Get("MAINMENU_TIMETRIALMODE");
                    break;
            }

            // The level name is looked up with the loaded scene index minus 2, then the mode text
            // is appended after " - ".
            _levelName.text = Singleton<LevelPack>.Instance.GetLevelName(Application.loadedLevel - 2) + " - " + gameModeText;

            // Capturing input here is what makes later events return early and what lets Update
            // react to the controls.
            Singleton<GameManager>.Instance.CaptureInput(this);

            // Becomes true if any enabled Countdown in the scene has remaining time below zero.
            bool disableSavepoint = false;
            Countdown[] countdownTimers = GameObject.FindObjectsOfType<Countdown>();
            for (int i = 0; i < countdownTimers.Length; i++)
                disableSavepoint |= (countdownTimers[i].IsEnabled && countdownTimers[i].RemainingTime < TimeSpan.Zero);

            // Reload is disabled when there is no save, or in game mode 2 once a countdown has run
            // out; otherwise it is enabled with the reload handler.
            if (!LevelSerializer.SaveGameExists || (GameState.GameMode == 2 && disableSavepoint))
            {
                _btnReloadSavepoint.Disable();
            }
            else
            {
                _btnReloadSavepoint.Enable(ReloadLastSavepoint);
            }

            // Each case hides the groups that belong to the other layouts and sets the starting
            // selection.
            _currentMenuType = data.MenuType;

            switch (data.MenuType)
            {
                // Resume is disabled here, so the start is Reload (1) when it is enabled,
                // otherwise Restart (2).
                case MenuInGameType.GameOver:
                    Radical.DeactivateChildren(Radical.FindChildIncludingDeactivated(transform, "TextsAds"));
                    Radical.DeactivateChildren(Radical.FindChildIncludingDeactivated(transform, "TextsDemoOver"));
                    Radical.DeactivateChildren(Radical.FindChildIncludingDeactivated(transform, "TextsHeaderFooter"));
                    Radical.DeactivateChildren(Radical.FindChildIncludingDeactivated(transform, "TextsOptions"));
                    _btnResumeGame.Disable();
                    selection = _btnReloadSavepoint.IsEnabled ? 1 : 2;
                    break;
                // Keeps the header and options groups and starts on the SFX row.
                case MenuInGameType.Options:
                    Radical.DeactivateChildren(Radical.FindChildIncludingDeactivated(transform, "TextsAds"));
                    Radical.DeactivateChildren(Radical.FindChildIncludingDeactivated(transform, "TextsDemoOver"));
                    Radical.DeactivateChildren(Radical.FindChildIncludingDeactivated(transform, "TextsGameOver"));
                    selection = 0;
                    break;
                // Resume is re-enabled here because the game-over or demo-finished layouts may
                // have disabled it earlier.
                case MenuInGameType.InGamemenu:
                    Radical.DeactivateChildren(Radical.FindChildIncludingDeactivated(transform, "TextsAds"));
                    Radical.DeactivateChildren(Radical.FindChildIncludingDeactivated(transform, "TextsDemoOver"));
                    Radical.DeactivateChildren(Radical.FindChildIncludingDeactivated(transform, "TextsOptions"));
                    _btnResumeGame.Enable(ResumeGame);
                    selection = 0;
                    break;
                // Sets _countdown, but Update runs the countdown only for ShowAds, so no timer
                // text appears in this layout.
                case MenuInGameType.DemoFinished:
                    _countdown = 3;
                    selection = 0;
                    Radical.DeactivateChildren(Radical.FindChildIncludingDeactivated(transform, "TextsAds"));
                    Radical.DeactivateChildren(Radical.FindChildIncludingDeactivated(transform, "TextsGameOver"));
                    Radical.DeactivateChildren(Radical.FindChildIncludingDeactivated(transform, "TextsHeaderFooter"));
                    Radical.DeactivateChildren(Radical.FindChildIncludingDeactivated(transform, "TextsOptions"));
                    _btnResumeGame.Disable();
                    _btnExitToMenuPurchase.Enable(ExitToMenu);
                    _btnPurchase.Enable(Purchase);
                    break;
                // Starts a 4 second countdown; unless the player acts first, Watch Ad is clicked
                // automatically.
                case MenuInGameType.ShowAds:
                    _countdown = 4;
                    selection = 0;
                    _countDownRunning = true;
                    _adsCountdown.gameObject.SetActive(_countDownRunning);
                    Radical.DeactivateChildren(Radical.FindChildIncludingDeactivated(transform, "TextsDemoOver"));
                    Radical.DeactivateChildren(Radical.FindChildIncludingDeactivated(transform, "TextsGameOver"));
                    Radical.DeactivateChildren(Radical.FindChildIncludingDeactivated(transform, "TextsHeaderFooter"));
                    Radical.DeactivateChildren(Radical.FindChildIncludingDeactivated(transform, "TextsOptions"));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }


            // Blocks Cancel and Back for the rest of this frame's first Update.
            blockBackButton = true;

            HighlightSelection();
        }


        /// <summary>
        /// Clears the highlight of every button in the current layout, then highlights the selected
        /// one and moves the marker beside it; a selection outside the layout's range throws.
        /// </summary>
        private void HighlightSelection()
        {
            if (_currentMenuType == MenuInGameType.ShowAds)
            {
                _btnWatchAd.Highlight(false);
                _btnRemoveAds.Highlight(false);
                _btnUnlockLevels.Highlight(false);
                _btnExitToMenuAds.Highlight(false);

                switch (selection)
                {
                    case 0:
                        _btnWatchAd.Highlight(true);
                        SetMarkerRelativeTo(_btnWatchAd.gameObject);
                        break;
                    case 1:
                        _btnRemoveAds.Highlight(true);
                        SetMarkerRelativeTo(_btnRemoveAds.gameObject);
                        break;
                    case 2:
                        _btnUnlockLevels.Highlight(true);
                        SetMarkerRelativeTo(_btnUnlockLevels.gameObject);
                        break;
                    case 3:
                        _btnExitToMenuAds.Highlight(true);
                        SetMarkerRelativeTo(_btnExitToMenuAds.gameObject);
                        break;
                    default:
                        throw new Exception();
                }

            }
            else if (_currentMenuType == MenuInGameType.Options)
            {
                _btnSfxLabel.Highlight(false);
                _btnMusicLabel.Highlight(false);
                _btnOptionsBack.Highlight(false);

                switch (selection)
                {
                    case 0:
                        _btnSfxLabel.Highlight(true);
                        SetMarkerRelativeTo(_btnSfxLabel.gameObject);
                        break;
                    case 1:
                        _btnMusicLabel.Highlight(true);
                        SetMarkerRelativeTo(_btnMusicLabel.gameObject);
                        break;
                    case 2:
                        _btnOptionsBack.Highlight(true);
                        SetMarkerRelativeTo(_btnOptionsBack.gameObject);
                        break;
                    default:
                        throw new Exception();
                }
            }
            else if (_currentMenuType == MenuInGameType.DemoFinished)
            {
                _btnPurchase.Highlight(false);
                _btnExitToMenuPurchase.Highlight(false);

                switch (selection)
                {
                    case 0:
                        _btnPurchase.Highlight(true);
                        SetMarkerRelativeTo(_btnPurchase.gameObject);
                        break;
                    case 1:
                        _btnExitToMenuPurchase.Highlight(true);
                        SetMarkerRelativeTo(_btnExitToMenuPurchase.gameObject);
                        break;
                    default:
                        throw new Exception();
                }
            }
            else
            {
                _btnResumeGame.Highlight(false);
                _btnReloadSavepoint.Highlight(false);
                _btnRestartLevel.Highlight(false);
                _btnLeaderboards.Highlight(false);
                _btnOptions.Highlight(false);
                _btnExitToMenu.Highlight(false);

                switch (selection)
                {
                    case 0:
                        _btnResumeGame.Highlight(true);
                        SetMarkerRelativeTo(_btnResumeGame.gameObject);
                        break;
                    case 1:
                        _btnReloadSavepoint.Highlight(true);
                        SetMarkerRelativeTo(_btnReloadSavepoint.gameObject);
                        break;
                    case 2:
                        _btnRestartLevel.Highlight(true);
                        SetMarkerRelativeTo(_btnRestartLevel.gameObject);
                        break;
                    case 3:
                        _btnLeaderboards.Highlight(true);
                        SetMarkerRelativeTo(_btnLeaderboards.gameObject);
                        break;
                    case 4:
                        _btnOptions.Highlight(true);
                        SetMarkerRelativeTo(_btnOptions.gameObject);
                        break;
                    case 5:
                        _btnExitToMenu.Highlight(true);
                        SetMarkerRelativeTo(_btnExitToMenu.gameObject);
                        break;
                    default:
                        throw new Exception();
                }
            }
        }

        void SetMarkerRelativeTo(GameObject go)
        {
            // Keeps the button's y and z and fixes x at 2.2, so the marker stays in one column and
            // only moves vertically.
            SelectionMark.gameObject.transform.localPosition = go.transform.localPosition.SetX(2.2f);
        }

        /// <summary>
        /// Same index-to-button mapping as HighlightSelection, but returns null instead of throwing
        /// when the index is out of range.
        /// </summary>
        GUIButtonMenuItem GetSelectionButton()
        {
            if (_currentMenuType == MenuInGameType.ShowAds)
            {
                switch (selection)
                {
                    case 0:
                        return _btnWatchAd;
                    case 1:
                        return _btnRemoveAds;
                    case 2:
                        return _btnUnlockLevels;
                    case 3:
                        return _btnExitToMenuAds;
                    default:
                        return null;
                }
            }
            else if (_currentMenuType == MenuInGameType.Options)
            {
                switch (selection)
                {
                    case 0:
                        return _btnSfxLabel;
                    case 1:
                        return _btnMusicLabel;
                    case 2:
                        return _btnOptionsBack;
                    default:
                        return null;
                }
            }
            else if (_currentMenuType == MenuInGameType.DemoFinished)
            {
                switch (selection)
                {
                    case 0:
                        return _btnPurchase;
                    case 1:
                        return _btnExitToMenuPurchase;
                    default:
                        return null;
                }
            }
            
            switch (selection)
            {
                case 0:
                    return _btnResumeGame;
                case 1:
                    return _btnReloadSavepoint;
                case 2:
                    return _btnRestartLevel;
                case 3:
                    return _btnLeaderboards;
                case 4:
                    return _btnOptions;
                case 5:
                    return _btnExitToMenu;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Used by the navigation loops in Update to skip disabled rows.
        /// </summary>
        bool IsSelectionEnabled()
        {
            // ads confirm/loss dialog is always enabled
            if (_currentMenuType == MenuInGameType.ShowAds || _currentMenuType == MenuInGameType.DemoFinished)
            {
                // Both prompt layouts treat every row as selectable without checking the buttons.
                return true;
            }
            
            var btn = GetSelectionButton();

            // For example, in the pause menu with no save, Down from Resume (0) lands on Reload
            // (1), this returns false, and the loop moves on to Restart (2).
            return btn != null && btn.IsEnabled;
        }


        /// <summary>
        /// Runs every frame: first the ads countdown, then, only while this menu holds input,
        /// navigation and button presses.
        /// </summary>
        private void Update()
        {
            // The countdown runs before the input check, so it keeps going even in frames where
            // input is not captured by this menu.
            if (_currentMenuType == MenuInGameType.ShowAds && _countDownRunning)
            {
                // Example: starting at 4, after 0.8 seconds the text shows "[3.2]"; once the value
                // reaches zero or below, Watch Ad is clicked and the countdown is stopped.
                _countdown -= CustomTime.guiDeltaTime;
                if (_countdown <= 0)
                {
                    _btnWatchAd.Clicked();
                }
                else
                {
                    _adsCountdown.text = "[" + string.Format("{0:F1}", _countdown) + "]";
                }
            }


            // Stops here unless this menu holds input; GetCapturedInput is called with false.
            if (Singleton<GameManager>.Instance.GetCapturedInput(false) != this)
                return;




            // These are the highest valid indices, not counts: 6 rows by default, 4 for ads, 3 for
            // options, 2 for demo finished.
            var maxOptions = 5;

            if (_currentMenuType == MenuInGameType.ShowAds)
            {
                maxOptions = 3;
            }
            else if (_currentMenuType == MenuInGameType.Options)
            {
                maxOptions = 2;
            }
            else if (_currentMenuType == MenuInGameType.DemoFinished)
            {
                maxOptions = 1;
            }


            if (Singleton<GameManager>.Instance.Controls.Up())
            {
                // hide countdown
                if (_countDownRunning)
                {
                    _countDownRunning = false;
                    _adsCountdown.gameObject.SetActive(_countDownRunning);
                }
                // Moves up and wraps below 0 to maxOptions, repeating until an enabled row is
                // found; for example Up from 0 in the pause menu goes to 5, Exit.
                do
                {
                    selection--;
                    if (selection < 0)
                    {
                        selection = maxOptions;
                    }
                    if (selection > maxOptions)
                    {
                        selection = 0;
                    }
                } while (!IsSelectionEnabled());

                HighlightSelection();
            }
            else if (Singleton<GameManager>.Instance.Controls.Down())
            {
                // hide countdown
                if (_countDownRunning)
                {
                    _countDownRunning = false;
                    _adsCountdown.gameObject.SetActive(_countDownRunning);
                }
                // Moves down and wraps past maxOptions to 0, again skipping disabled rows.
                do
                {
                    selection++;

                    if (selection < 0)
                    {
                        selection = maxOptions;
                    }
                    if (selection > maxOptions)
                    {
                        selection = 0;
                    }
                } while (!IsSelectionEnabled());

                HighlightSelection();
            }
            else if (Singleton<GameManager>.Instance.Controls.LeftHold())
            {
                if (_currentMenuType == MenuInGameType.Options)
                {
                    if (selection == 0)
                    {
                        // A default Gesture is passed to the long-press volume buttons: SFX on row
                        // 0, Music on row 1; the Back row ignores left and right.
                        _SFXDown.HandleInput(new Gesture());
                    }
                    else if (selection == 1)
                    {
                        _musicDown.HandleInput(new Gesture());
                    }
                    // Set even on the Back row; the release branch below then ends all four long
                    // presses at once.
                    controllerPressed = true;
                }
            }
            else if (Singleton<GameManager>.Instance.Controls.RightHold())
            {
                if (_currentMenuType == MenuInGameType.Options)
                {
                    if (selection == 0)
                    {
                        _SFXUp.HandleInput(new Gesture());
                    }
                    else if (selection == 1)
                    {
                        _musicUp.HandleInput(new Gesture());
                    }
                    controllerPressed = true;
                }
            }
            else if (Singleton<GameManager>.Instance.Controls.Action())
            {
                // hide countdown
                if (_countDownRunning)
                {
                    _countDownRunning = false;
                    _adsCountdown.gameObject.SetActive(_countDownRunning);
                }
                var btn = GetSelectionButton();
                if (btn != null)
                    btn.Clicked();
            }
            else if (!blockBackButton && (Singleton<GameManager>.Instance.Controls.Cancel() || Singleton<GameManager>.Instance.Controls.Back()))
            {
                // hide countdown
                if (_countDownRunning)
                {
                    _countDownRunning = false;
                    _adsCountdown.gameObject.SetActive(_countDownRunning);
                }
                // In options Back returns to the pause menu; elsewhere Cancel or Back resumes only
                // when Resume is enabled, so it does nothing on game over or the demo prompt.
                if (_currentMenuType == MenuInGameType.Options)
                {
                    _btnOptionsBack.Clicked();
                }
                else if (_btnResumeGame.IsEnabled)
                {
                    _btnResumeGame.Clicked();
                }
            }
            else if (_currentMenuType == MenuInGameType.Options)
            {
                // Reached only in a frame where none of the branches above ran, which ends the
                // simulated long press once the direction is let go.
                if (controllerPressed)
                {
                    // A TouchEnd gesture is sent to all four volume buttons, whichever one was
                    // pressed.
                    _SFXUp.HandleInput(new Gesture() { Type = GestureType.TouchEnd });
                    _SFXDown.HandleInput(new Gesture() { Type = GestureType.TouchEnd });
                    _musicUp.HandleInput(new Gesture() { Type = GestureType.TouchEnd });
                    _musicDown.HandleInput(new Gesture() { Type = GestureType.TouchEnd });
                    controllerPressed = false;
                }
            }
            // Cleared at the end of every Update that holds input, so Cancel and Back work again
            // from the next frame.
            blockBackButton = false;
        }
    }
}
