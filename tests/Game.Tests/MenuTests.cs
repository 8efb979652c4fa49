/*
 * Checks the menus by building them in code and clicking or tapping them as a player would: the
 * uGUI MainMenuV2 with its panels, the older menu of 3D texts, and the in-game menu of a level.
 * The constructor registers the main menu as scene 1 and the same small level builder for scenes 2
 * to 9. Each test then calls Start or StartLevel, acts through Host and runs time before
 * asserting. uGUI widgets are reached with Host.Click and 3D texts with Tap, which projects an
 * object to the screen through Camera.main. Settings are checked by reloading the profile from
 * PlayerPrefs with LoadProfile.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts.Events;
using Assets.Scripts.GUI;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The menus: the main menu and its panels, level selection with the purchase gate, the older 3D main
    // menu and the in-game menu, clicked as a player clicks them.
    public class MenuTests : SceneTest
    {
        /// <summary>
        /// Set by Start. It is null when scene 1 is the older main menu, which has no MainMenuV2.
        /// </summary>
        MainMenuV2 menu;

        public MenuTests()
        {
            // Layer 8 is named GUI3, and Gui3 puts every 3D text on it.
            Host.SetLayer(8, "GUI3");
            LoadProfile();
            // The test starts from the stored profile with the player's saved games cleared.
            LevelSerializer.SavedGames[LevelSerializer.PlayerName].Clear();
            // Every level scene gets the same builder, so the scene index is the only thing that
            // tells which level loaded.
            Host.RegisterScene(1, "MainMenu", MainMenuScene);
            for (int i = 0; i < 8; i++)
                Host.RegisterScene(2 + i, "Ep1-Lvl0" + (i + 1), LevelScene);
        }

        [Fact]
        public void NewGameGoesThroughModeSelectionToTheFirstLevel()
        {
            Start();
            // With no progress, the first button reads New Game and leads to mode selection, not
            // straight to a level.
            Assert.Equal("New Game", menu.Buttons[0].GetComponentInChildren<Text>().text);
            Host.Click(menu.Buttons[0]);
            Host.Run(0.2f);
            Assert.True(menu.ModeSelectionScreen.gameObject.activeSelf);
            // Hardcore loads scene 2 and sets GameMode.TSA.
            Host.Click(menu.ModeSelectionScreen.HardcoreModeParent.GetComponent<Button>());
            Host.Run(1f);
            Assert.Equal(2, Application.loadedLevel);
            Assert.Equal((int)GameMode.TSA, GameState.GameMode);
            Assert.Equal(0, GameState.CurrentLevel);
        }

        [Fact]
        public void ContinueLoadsTheCurrentLevel()
        {
            // With CurrentLevel at 2, the first button reads Continue and loads scene 2 + 2 = 4.
            GameState.CurrentLevel = 2;
            Start();
            Assert.Equal("Continue", menu.Buttons[0].GetComponentInChildren<Text>().text);
            Host.Click(menu.Buttons[0]);
            Host.Run(1f);
            Assert.Equal(4, Application.loadedLevel);
        }

        [Fact]
        public void LevelSelectionShowsRecordsKeepsLockedLevelsAndStartsTheChosenOne()
        {
            // Records for level 1 are 2 min 5.43 s, 12345 points and 3 collectibles. The test
            // expects them shown as 02:05.43, 12,345 and 3 / 5.
            GameState.UpdateLevelBestTime(1, new TimeSpan(0, 0, 2, 5, 430));
            GameState.UpdateLevelBestScore(1, 12345);
            GameState.UpdateLevelBestCollectibles(1, 3);
            Start();
            var levels = menu.LevelSelectionScreen;
            Host.Click(menu.Buttons[1]);
            Host.Run(0.2f);
            // The fifth level's button opens the buy dialog and hides the details.
            Host.Click(levels.LevelButtons[4]);
            Assert.True(levels.BuyContentDialog.activeSelf);
            Assert.False(levels.RegularContent.activeSelf);
            // Clicking Buy does not unlock the level, so the same button shows the dialog again.
            Host.Click(levels.BuyContentDialog.GetComponentInChildren<Button>());
            Host.Run(0.2f);
            Host.Click(levels.LevelButtons[4]);
            Assert.True(levels.BuyContentDialog.activeSelf);
            // Replay sits inside RegularContent, which is hidden while the dialog shows. This
            // click and the mode click after it load nothing, and scene 1 stays.
            Host.Click(levels.ReplayButton);
            Host.Click(menu.ModeSelectionScreen.NormalModeParent.GetComponent<Button>());
            Host.Run(1f);
            Assert.Equal(1, Application.loadedLevel);

            Host.Click(levels.LevelButtons[1]);
            Assert.Equal("02:05.43", levels.BestTimeValue.text);
            Assert.Equal("12,345", levels.BestScoreValue.text);
            Assert.Equal("3 / 5", levels.BonusesValue.text);
            Assert.True(levels.RegularContent.activeSelf);
            Host.Click(levels.ReplayButton);
            Host.Run(0.2f);
            // Time trial loads scene 3 for level 1 and sets GameMode.Countdown.
            Host.Click(menu.ModeSelectionScreen.TimeTrialModeParent.GetComponent<Button>());
            Host.Run(0.5f);
            Assert.Equal(3, Application.loadedLevel);
            Assert.Equal((int)GameMode.Countdown, GameState.GameMode);
        }

        [Fact]
        public void OptionsKeepGraphicsHiddenSaveTheVolumesOnBackAndEscapeQuitsOnlyFromTheMainScreen()
        {
            Start();
            var options = menu.OptionsScreen;
            Host.Click(menu.Buttons[3]);
            Host.Run(0.2f);
            // Specular and postprocess are expected hidden at the start.
            Assert.False(options.SpecularParent.activeSelf);
            Assert.False(options.PostprocessParent.activeSelf);
            // Set directly. The slider maximum of 100 set in MainMenuScene keeps 40 and 70 from
            // being clamped.
            options.SoundSlider.value = 40f;
            options.MusicSlider.value = 70f;
            // Escape inside the options does not quit. After Back to the main screen, it does.
            Press(KeyCode.Escape);
            Assert.False(Host.QuitRequested);
            Host.Click(options.BackButton);
            Host.Run(0.2f);
            Press(KeyCode.Escape);
            Assert.True(Host.QuitRequested);
            // Reloading the profile shows that Back wrote both volumes.
            LoadProfile();
            Assert.Equal(40, GameState.SfxVolume);
            Assert.Equal(70, GameState.MusicVolume);
        }

        [Fact]
        public void ExtrasRefuseAPromoCodeRollTheCreditsAndShowEarnedAchievements()
        {
            // Achievement 3 is earned before the menu loads.
            GameState.UnlockAchievement(3);
            Start();
            var extras = menu.ExtrasScreen;
            Host.Click(menu.Buttons[2]);
            Host.Run(0.2f);
            // The code is refused: the message starts with the localised error, and neither the
            // extra levels nor the graphics options get unlocked.
            extras.redeemCodeInput.text = "unlock_all";
            Host.Click(extras.transform.Find("RedeemButton").GetComponent<Button>());
            Assert.StartsWith(Language.Get("MAINMENU_REDEEM_ERROR"), extras.RedeemText.text);
            Assert.False(SellerioStoreHandler.IsMoreLevelsPurchased());
            Assert.False(GameState.UnlockGfxOptions);

            // The credits start rolling and move Roll up.
            Host.Click(extras.transform.Find("CreditsButton").GetComponent<Button>());
            Host.Run(1f);
            Assert.Equal(CreditsState.Rolling, extras.Credits.GetState());
            Assert.True(extras.Credits.Roll.localPosition.y > 0f);

            // On the achievements screen, the third button shows sprite 2 and the first button
            // shows sprite 12. The name is expected to read Obeyed Orders.
            Host.Click(extras.AchievementsButton);
            var achievements = menu.AchievementsScreen;
            Assert.True(achievements.gameObject.activeInHierarchy);
            Assert.Same(achievements.ButtonImages[2], achievements.Buttons[2].image.overrideSprite);
            Assert.Same(achievements.ButtonImages[12], achievements.Buttons[0].image.overrideSprite);
            Assert.Equal("Obeyed Orders", achievements.AchievementName.text);
        }

        [Fact]
        public void OlderMainMenuStartsANewGameThroughTheGameManager()
        {
            // Registering scene 1 again replaces the constructor's builder, so it must happen
            // before Start.
            Host.RegisterScene(1, "MainMenu", OlderMainMenuScene);
            Start();
            var mainMenu = UnityEngine.Object.FindObjectOfType<MainMenu>().transform;
            // With no progress, Continue is hidden, and tapping NewGame loads scene 2 with no mode
            // selection in between.
            Assert.False(mainMenu.Find("MainScreen/Continue").gameObject.activeSelf);
            Tap(mainMenu.Find("MainScreen/NewGame"), 1f);
            Assert.Equal(2, Application.loadedLevel);
        }

        [Fact]
        public void OlderMainMenuBrowsesTheLevelRecordsAndContinuesTheCurrentLevel()
        {
            GameState.CurrentLevel = 1;
            GameState.UpdateLevelBestScore(2, 777);
            Host.RegisterScene(1, "MainMenu", OlderMainMenuScene);
            Start();
            var mainMenu = UnityEngine.Object.FindObjectOfType<MainMenu>().transform;
            // With level 1 as progress, NewGame is hidden. Replay swaps the main screen for the
            // level browser.
            Assert.False(mainMenu.Find("MainScreen/NewGame").gameObject.activeSelf);
            Tap(mainMenu.Find("MainScreen/Replay"));
            var replay = mainMenu.Find("ReplayLevel");
            Assert.True(replay.gameObject.activeSelf);
            Assert.False(mainMenu.Find("MainScreen").gameObject.activeSelf);
            // Two Next taps reach the level with index 2. Its name key is MAINMENU_L03 and its
            // best score is the 777 set above.
            Tap(replay.Find("Next"));
            Tap(replay.Find("Next"));
            Assert.Equal(Language.Get("MAINMENU_L03"), replay.Find("LevelName").GetComponent<TextMesh>().text);
            Assert.Equal("777", replay.Find("ScoreValue").GetComponent<TextMesh>().text);
            Tap(replay.Find("Back"));
            // Continue loads the current level, scene 2 + 1 = 3.
            Tap(mainMenu.Find("MainScreen/Continue"), 1f);
            Assert.Equal(3, Application.loadedLevel);
        }

        [Fact]
        public void InGameMenuPausesResumesAndRestartsTheLevel()
        {
            StartLevel();
            var menuInGame = UnityEngine.Object.FindObjectOfType<MenuInGame>();
            // The menu button pauses the game and shows the level name with the mode, while the ad
            // option stays hidden.
            Tap(GameObject.Find("MenuButton").transform);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(GameManager.Instance.MenuDisplayed);
            Assert.Equal(Language.Get("MAINMENU_L01") + " - " + Language.Get("MAINMENU_NORMALMODE"), menuInGame.transform.Find("TextsHeaderFooter/HeaderLevelName").GetComponent<TextMesh>().text);
            Assert.False(menuInGame.transform.Find("TextsAds/WatchAd").gameObject.activeSelf);
            // No save exists, so reloading the last savepoint leaves the menu open.
            Tap(menuInGame.transform.Find("TextsGameOver/ReloadLastSavepoint"));
            Assert.True(GameManager.Instance.MenuDisplayed);
            // Resume restores time and hides the menu's items.
            Tap(menuInGame.transform.Find("TextsGameOver/ResumeGame"));
            Assert.Equal(1f, Time.timeScale);
            Assert.False(menuInGame.transform.Find("TextsGameOver/ResumeGame").gameObject.activeSelf);

            Tap(GameObject.Find("MenuButton").transform);
            // Restart reloads scene 2. The old menu is destroyed, so Unity's == null holds, and
            // time and menu state are reset.
            Tap(menuInGame.transform.Find("TextsGameOver/RestartLevel"), 1f);
            Assert.True(menuInGame == null);
            Assert.Equal(2, Application.loadedLevel);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(GameManager.Instance.MenuDisplayed);
        }

        [Fact]
        public void InGameOptionsLowerTheVolumeWhileHeldAndSaveItOnBack()
        {
            StartLevel();
            Tap(GameObject.Find("MenuButton").transform);
            Tap(GameObject.Find("TextsGameOver").transform.Find("Options"));
            // The touch is held on SfxDown's screen point for 0.2 s. The test expects the long
            // press to leave the volume between 80 and 95.
            var down = UnityEngine.Camera.main.WorldToScreenPoint(GameObject.Find("SfxDown").transform.position);
            Host.TouchDown(0, down.x, down.y);
            Host.Run(0.2f);
            Host.TouchUp(0, down.x, down.y);
            Host.Run(0.2f);
            int volume = GameState.SfxVolume;
            Assert.InRange(volume, 80, 95);
            // The label shows the same value followed by a percent sign.
            Assert.Equal(volume + "%", GameObject.Find("SfxValue").GetComponent<TextMesh>().text);
            Tap(GameObject.Find("TextsOptions").transform.Find("Back"));
            // GameObject.Find only finds active objects, so finding ResumeGame shows that Back
            // returned to the pause items.
            Assert.NotNull(GameObject.Find("ResumeGame"));
            // Reloading the profile shows the lowered volume was saved.
            LoadProfile();
            Assert.Equal(volume, GameState.SfxVolume);
        }

        [Fact]
        public void InGameMenuReloadsTheSaveAndExitsToTheMainMenu()
        {
            StartLevel();
            // The save holds the crate at the origin. The crate then moves to x 5, and reloading
            // the save is expected to put it back.
            GameManager.Instance.SaveGame();
            GameObject.Find("Crate").transform.position = new Vector3(5f, 0f, 0f);
            Tap(GameObject.Find("MenuButton").transform);
            Tap(GameObject.Find("ReloadLastSavepoint").transform, 1f);
            Assert.Equal(Vector3.zero, GameObject.Find("Crate").transform.position);
            Assert.Equal(1f, Time.timeScale);

            Tap(GameObject.Find("MenuButton").transform);
            // ExitToMenu exists in three groups. Finding it under TextsGameOver picks the pause
            // menu's one.
            Tap(GameObject.Find("TextsGameOver").transform.Find("ExitToMenu"), 1f);
            Assert.Equal(1, Application.loadedLevel);
        }

        [Fact]
        public void AdsMenuCountsDownReportsTheAdNotShownAndRestartsTheLevel()
        {
            StartLevel();
            var menuInGame = UnityEngine.Object.FindObjectOfType<MenuInGame>();
            Tap(GameObject.Find("MenuButton").transform);
            Press(KeyCode.W);
            Tap(menuInGame.transform.Find("TextsGameOver/ResumeGame"));
            // The ads menu is shown by firing its event. After 1 s time is paused and the
            // countdown reads [3.0]. 4 s later the level has restarted, the menu is gone and time
            // runs again.
            EventManager.FireEvent(new DisplayMenuEvent(this, MenuInGameType.ShowAds));
            Host.Run(1f);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("[3.0]", menuInGame.transform.Find("TextsAds/WatchAdCountdown").GetComponent<TextMesh>().text);
            Host.Run(4f);
            Assert.True(menuInGame == null);
            Assert.Equal(2, Application.loadedLevel);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void DemoFinishedMenuWaitsForAPaidPurchaseThenRestartsTheLevel()
        {
            StartLevel(3);
            // Level 3 is scene 5. Loading the next level from it shows the demo-finished menu.
            GameManager.Instance.LoadNextLevel();
            Host.Run(0.2f);
            var menuInGame = UnityEngine.Object.FindObjectOfType<MenuInGame>();
            // Purchase alone leaves the menu up and level 4 locked. Once the store records the
            // purchase, within 1 s the menu is gone, scene 5 has reloaded and level 4 is open.
            Tap(menuInGame.transform.Find("TextsDemoOver/PurchaseButton"));
            Assert.True(GameManager.Instance.MenuDisplayed);
            Assert.False(GameManager.Instance.IsLevelAccessible(4));
            Soomla.Store.SoomlaStore.RecordPurchaseForTests(SellerioStoreHandler.MoreLevelsItemId);
            Host.Run(1f);
            Assert.True(menuInGame == null);
            Assert.Equal(5, Application.loadedLevel);
            Assert.True(GameManager.Instance.IsLevelAccessible(4));
        }

        void StartLevel(int level = 0)
        {
            // The level is set before Start, and then the first main-menu button is clicked and 1
            // s runs.
            GameState.CurrentLevel = level;
            Start();
            Host.Click(menu.Buttons[0]);
            Host.Run(1f);
        }

        /// <summary>
        /// Reads the profile from PlayerPrefs again, as a fresh start of the game would.
        /// </summary>
        static void LoadProfile() { Profile.Load(); }

        void Start()
        {
            // The 0.5 s run lets the scene's scripts start before the menu is looked up.
            Host.LoadScene(1);
            Host.Run(0.5f);
            menu = UnityEngine.Object.FindObjectOfType<MainMenuV2>();
        }

        static void Press(KeyCode key)
        {
            // Key down and key up each get their own stepped frame, so the key counts as pressed
            // in one frame and released in the next.
            Host.KeyDown(key);
            Host.Step();
            Host.KeyUp(key);
            Host.Step();
        }

        // The main menu: the managers and the uGUI menu with its panels, their buttons wired as the scene wires them.
        void MainMenuScene()
        {
            // The buttons are wired in this order: 0 New/Continue, 1 level selection, 2 extras, 3
            // options. The tests index them the same way.
            Managers();
            var m = new GameObject("MainMenu").AddComponent<MainMenuV2>();
            // The menu's camera is a SpringCamera added on a plain Camera tagged MainCamera.
            m.MainCamera = Camera(Vector3.zero).gameObject.AddComponent<SpringCamera>();
            m.Buttons = new Button[4];
            UnityEngine.Events.UnityAction[] clicks = { m.NewContinueClick, m.SwitchCameraToLevelSelection, m.SwitchCameraToExtras, m.SwitchCameraToOptions };
            for (int i = 0; i < 4; i++)
            {
                m.Buttons[i] = Child<Button>(m, "Button" + i);
                Child<Text>(m.Buttons[i], "Text");
                m.Buttons[i].onClick.AddListener(clicks[i]);
            }
            // Each screen is a hidden child named after its type, with its widgets made by Fill.
            // Fields of other types are wired below.
            m.LevelSelectionScreen = Screen<MainMenuV2LevelSelection>(m);
            m.OptionsScreen = Screen<MainMenuV2Options>(m);
            m.ExtrasScreen = Screen<MainMenuV2Extras>(m);
            m.AchievementsScreen = Screen<MainMenuV2Achievements>(m);
            m.ModeSelectionScreen = Screen<MainMenuV2ModeSelection>(m);
            Fill(m);

            var modes = m.ModeSelectionScreen;
            modes.MainMenu = m;
            // The three mode parents, which Fill made as blank GameObjects, each get a Button that
            // starts its mode: Normal, TimeTrial and Hardcore in that order.
            UnityEngine.Events.UnityAction[] starts = { modes.StartNormal, modes.StartTimeTrial, modes.StartHardcore };
            GameObject[] parents = { modes.NormalModeParent, modes.TimeTrialModeParent, modes.HardcoreModeParent };
            for (int i = 0; i < 3; i++)
                parents[i].AddComponent<Button>().onClick.AddListener(starts[i]);

            var levels = m.LevelSelectionScreen;
            levels.MainMenu = m;
            levels.LoadingScreens = new Sprite[8];
            levels.LevelButtons = new Button[8];
            for (int i = 0; i < 8; i++)
            {
                // Copied on each iteration, since every lambda would otherwise share the loop's
                // single i.
                int level = i;
                levels.LevelButtons[i] = Child<Image>(levels, "Level" + (i + 1)).gameObject.AddComponent<Button>();
                levels.LevelButtons[i].onClick.AddListener(() => levels.SetLevelDetails(level));
            }
            // Replay is moved under RegularContent so it hides with the details while the buy
            // dialog shows.
            levels.ReplayButton.transform.SetParent(levels.RegularContent.transform);
            levels.ReplayButton.onClick.AddListener(levels.SelectMode);
            Child<Button>(levels.BuyContentDialog, "Buy").onClick.AddListener(levels.PurchaseContent);

            var options = m.OptionsScreen;
            // A Slider that Fill adds keeps Unity's default maximum of 1. Raising it to 100 lets
            // the options test set 40 and 70.
            options.SoundSlider.maxValue = options.MusicSlider.maxValue = 100f;
            options.BackButton.onClick.AddListener(m.SwitchCameraToMainSelection);

            var extras = m.ExtrasScreen;
            extras.OptionsScreen = options;
            // Fill skips arrays, so array fields are set here by hand, with no on-screen keyboard
            // buttons.
            extras.OnScreenKeyboardButtons = new Button[0];
            extras.Credits = Child<Credits>(extras, "Credits");
            extras.Credits.Roll = Child<Transform>(extras.Credits, "Roll");
            // The credits start hidden under the extras screen.
            extras.Credits.gameObject.SetActive(false);
            extras.AchievementsButton.onClick.AddListener(m.SwitchExtrasToAchievements);
            // These buttons are named so that the test can find them with transform.Find.
            Child<Button>(extras, "RedeemButton").onClick.AddListener(extras.RedeemCodeClick);
            Child<Button>(extras, "CreditsButton").onClick.AddListener(extras.RollCreditsClick);

            var achievements = m.AchievementsScreen;
            achievements.MainMenuV2 = m;
            // The screen is moved under AchievementsParent and activated, so whether it shows
            // follows that parent.
            achievements.transform.SetParent(m.AchievementsParent.transform);
            achievements.gameObject.SetActive(true);
            // 13 sprites for 12 buttons: the test expects sprite 12 on one of them.
            achievements.ButtonImages = new Sprite[13];
            achievements.Buttons = new Button[12];
            for (int i = 0; i < 13; i++)
                achievements.ButtonImages[i] = new Sprite();
            for (int i = 0; i < 12; i++)
                achievements.Buttons[i] = Child<Image>(achievements, "Achievement" + (i + 1)).gameObject.AddComponent<Button>();
        }

        // The managers, kept from the main menu on (PersistentObject).
        static void Managers()
        {
            // Unlike the flow tests' menu, MusicManager sits directly under the managers and there
            // are no services managers.
            var managers = new GameObject("Managers").AddComponent<PersistentObject>();
            Child<GameManager>(managers, "GameManager");
            Child<MusicManager>(managers, "MusicManager");
            Child<LevelPackEpisode1>(managers, "LevelPack").Thumbnails = new Material[8];
            Child<Gestures>(managers, "Gestures");
            new GameObject("GameConfig").AddComponent<GameConfig>();
        }

        // The older main menu: 3D text buttons on the GUI3 layer, one screen of them shown at a time.
        static void OlderMainMenuScene()
        {
            Managers();
            Camera(new Vector3(0f, 0f, -10f));
            var m = new GameObject("MainMenu").AddComponent<MainMenu>();
            // Each row holds a screen's name and then its items. Item i goes under that screen at
            // y = 3 − i, so MainScreen runs from NewGame at y 2 down to Exit at y −2.
            string[][] screens =
            {
                new[] { "MainScreen", "NewGame", "Continue", "Replay", "Options", "Exit" },
                new[] { "OptionsScreen", "Audio", "Graphics", "Back" },
                new[] { "AudioOptionsScreen", "SfxLevel", "MusicLevel", "Back" },
                new[] { "GraphicsOptionsScreen", "SpecularitySwitch", "PostprocessSwitch", "SpecularityLabel", "PostprocessLabel", "Back" },
                new[] { "ReplayLevel", "Replay", "Back", "Next", "Prev", "LevelName", "TimeValue", "ScoreValue", "BonusesLabel" },
            };
            foreach (var screen in screens)
            {
                var parent = new GameObject(screen[0]);
                parent.transform.SetParent(m.transform);
                for (int i = 1; i < screen.Length; i++)
                    Gui3<GUIButtonMenuItem>(parent, screen[i], new Vector3(0f, 3f - i, 0f));
            }
            Child<MeshRenderer>(m, "SquarePatch");
            // Five Wobling bonuses, each with a Model renderer.
            m.BonusDisplay = Child<MainMenuBonusDisplay>(m, "BonusDisplay");
            m.BonusDisplay.WoblingBonuses = new GameObject[5];
            for (int i = 0; i < 5; i++)
                Child<SkinnedMeshRenderer>(m.BonusDisplay.WoblingBonuses[i] = Child<Transform>(m.BonusDisplay, "Wobling" + i).gameObject, "Model");
            // Any public GameObject or UI field still null after the screens are built gets a
            // blank child.
            Fill(m);
        }

        // A tappable 3D text: a GUI3 script on a kinematic body with a box collider on the GUI3 layer.
        static T Gui3<T>(GameObject parent, string name, Vector3 position) where T : Gui3Object
        {
            // The item goes on layer 8, the GUI3 layer. Its 2 × 0.8 box collider is what a tap
            // hits.
            var item = Child<T>(parent, name);
            item.transform.localPosition = position;
            item.gameObject.layer = 8;
            item.gameObject.AddComponent<MeshRenderer>();
            item.gameObject.AddComponent<TextMesh>();
            item.gameObject.AddComponent<BoxCollider>().size = new Vector3(2f, 0.8f, 0.5f);
            // The Rigidbody is not added here and is expected on the object once T is added.
            // Otherwise GetComponent returns null and this line throws.
            item.GetComponent<Rigidbody>().isKinematic = true;
            return item;
        }

        // The player taps an object on the screen and the frames run on.
        static void Tap(Component target, float seconds = 0.5f)
        {
            // Taps where Camera.main shows the target, then runs the given time, 0.5 s by default,
            // so the tap's effects play out.
            var p = UnityEngine.Camera.main.WorldToScreenPoint(target.transform.position);
            Host.Tap(p.x, p.y);
            Host.Run(seconds);
        }

        // A level: camera, level state, a stored crate, the menu button and the in-game menu with its groups of 3D texts.
        static void LevelScene()
        {
            new GameObject("GameConfig").AddComponent<GameConfig>();
            new GameObject("CurrentLevelState").AddComponent<CurrentLevelState>();
            Camera(new Vector3(0f, 0f, -10f));
            // The crate carries StoreInformation so that a save keeps it. The reload test moves
            // the crate and expects it back at the origin.
            new GameObject("Crate").AddComponent<StoreInformation>();
            // The menu button sits at (-8, 4) with its click sound and the renderer it shows.
            var invoke = Gui3<GUIButtonInvokeMenu>(new GameObject("Gui"), "MenuButton", new Vector3(-8f, 4f, 0f));
            invoke.AudioClick = invoke.gameObject.AddComponent<AudioSource>();
            invoke.VisibleParts = new[] { invoke.GetComponent<MeshRenderer>() };

            var m = new GameObject("MenuInGame");
            // MenuInGame gets its glow and selection mark, then its five groups of 3D texts.
            m.AddComponent<MenuInGame>().Glow = m.AddComponent<GlowEffect>();
            m.GetComponent<MenuInGame>().SelectionMark = new GameObject("SelectionMark");
            string[][] groups =
            {
                new[] { "TextsHeaderFooter", "HeaderLevelName" },
                new[] { "TextsGameOver", "ResumeGame", "ReloadLastSavepoint", "RestartLevel", "ShowLeaderboards", "Options", "ExitToMenu" },
                new[] { "TextsDemoOver", "PurchaseButton", "ExitToMenu" },
                new[] { "TextsAds", "WatchAd", "WatchAdCountdown", "RemoveAds", "UnlockAndRemove", "ExitToMenu" },
                new[] { "TextsOptions", "SfxLevel", "MusicLevel", "Back" },
            };
            // Group g gets the column x = 3g − 6 (−6, −3, 0, 3, 6), and item i gets the row y = 4
            // − i, so items of different groups never share a place.
            for (int g = 0; g < groups.Length; g++)
            {
                var group = new GameObject(groups[g][0]);
                group.transform.SetParent(m.transform);
                for (int i = 1; i < groups[g].Length; i++)
                    Gui3<GUIButtonMenuItem>(group, groups[g][i], new Vector3(3f * g - 6f, 4f - i, 0f));
            }
            // The sound settings sit on TextsOptions, with four long-press buttons at x 8 from y 3
            // down to 0, plus the two value labels.
            var sound = m.transform.Find("TextsOptions").gameObject.AddComponent<MainMenuSoundSettings>();
            sound.SoundsDown = Gui3<GUIButtonLongPress>(sound.gameObject, "SfxDown", new Vector3(8f, 3f, 0f));
            sound.SoundsUp = Gui3<GUIButtonLongPress>(sound.gameObject, "SfxUp", new Vector3(8f, 2f, 0f));
            sound.MusicDown = Gui3<GUIButtonLongPress>(sound.gameObject, "MusicDown", new Vector3(8f, 1f, 0f));
            sound.MusicUp = Gui3<GUIButtonLongPress>(sound.gameObject, "MusicUp", new Vector3(8f, 0f, 0f));
            Child<TextMesh>(sound, "SfxValue");
            Child<TextMesh>(sound, "MusicValue");
        }

        static Camera Camera(Vector3 position)
        {
            // Tagged MainCamera so that Camera.main finds it. Unlike the flow tests' helper, it
            // returns the plain Camera.
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.transform.position = position;
            return camera.AddComponent<Camera>();
        }

        // A menu screen, hidden until the menu shows it.
        static T Screen<T>(Component parent) where T : MonoBehaviour
        {
            // Hidden before Fill, so the widgets Fill adds are created under an inactive object.
            // The screen stays hidden until its menu shows it.
            var screen = Child<T>(parent, typeof(T).Name);
            screen.gameObject.SetActive(false);
            Fill(screen);
            return screen;
        }

        // Blank art: each widget a script points at is an empty child named after the field.
        static void Fill(Component script)
        {
            // Fills only public instance fields that are still null, are not arrays, and are of
            // type GameObject, Canvas or ColorGradingLUT, or of any type in UnityEngine.UI. For
            // example, a Button field named BackButton gets a child BackButton carrying a Button.
            foreach (var f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (f.GetValue(script) == null && !f.FieldType.IsArray && (f.FieldType == typeof(GameObject) || f.FieldType == typeof(Canvas) || f.FieldType == typeof(ColorGradingLUT) || f.FieldType.Namespace == "UnityEngine.UI"))
                {
                    var g = new GameObject(f.Name);
                    g.transform.SetParent(script.transform);
                    // A GameObject field gets the child itself, and any other field gets a new
                    // component of the field's type.
                    f.SetValue(script, f.FieldType == typeof(GameObject) ? g : g.AddComponent(f.FieldType));
                }
        }
    }
}
