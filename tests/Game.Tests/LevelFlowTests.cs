/*
 * Drives the level flow of the game in scenes built in code: the splash leading to the main menu,
 * loading a level, reaching the exit, dying and the game modes. FlowScenes registers a builder for
 * each scene index with Host. Host.LoadScene runs a builder and Host.Run advances game time, so
 * each test registers the scenes, loads one and runs time before it asserts. The static
 * LevelExtras delegate is the only state shared between a test and the builders. Level calls it
 * every time a level scene is built, including restarts and next levels. Register clears it, so it
 * has to be set after Register.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts.Game;
using Assets.Scripts.Events;
using Assets.Scripts.GUI;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static Game.Tests.SceneTest;

namespace Game.Tests
{
    // A fresh start of the program: GameState reads the profile from PlayerPrefs again.
    internal class Profile : GameState
    {
        /// <summary>
        /// Reaches LoadData through a subclass. MenuTests calls it to read back what a menu wrote
        /// to the profile.
        /// </summary>
        public static void Load() { LoadData(); }
    }

    // The scenes as the example registers them: 0 splash, 1 main menu with the managers, 2.. a small level each.
    internal static class FlowScenes
    {
        /// <summary>
        /// Receives the zero-based level number, where 0 is scene 2. When it is null, a level is
        /// built with only its standard objects.
        /// </summary>
        public static Action<int> LevelExtras;  // what a test adds to each level

        public static void Register()
        {
            // Cleared first, so a delegate left by an earlier test never reaches this test's
            // levels.
            LevelExtras = null;
            Host.RegisterScene(0, "Splash", Splash);
            Host.RegisterScene(1, "MainMenu", Menu);
            for (int i = 0; i < 8; i++)
            {
                // Copied on each iteration because a for loop has one variable for all its
                // iterations. Without the copy, every lambda would see i as 8.
                int level = i;
                // Level n is scene 2 + n, named Ep1-Lvl01 to Ep1-Lvl08 for scenes 2 to 9.
                Host.RegisterScene(2 + i, "Ep1-Lvl0" + (i + 1), () => Level(level));
            }
        }

        static void Splash()
        {
            // Two splash screens in order: a logo that times out after 1 s, then a loading screen
            // that loads scene 1. The splash test expects scene 0 at 0.5 s and scene 1 by 2 s.
            var manager = new GameObject("Splash").AddComponent<SplashScreenManager>();
            var logo = Child<TimedSplashScreen>(manager, "Logo");
            Set(logo, "splashPanel", Child<Canvas>(logo, "Panel"));
            Set(logo, "timeOut", 1f);
            var loading = Child<LoadingSplashScreen>(manager, "Loading");
            Set(loading, "splashPanel", Child<Canvas>(loading, "Panel"));
            Set(loading, "messageBox", Child<Text>(loading, "Message"));
            Set(loading, "levelToLoad", 1);
            manager.SplashScreens = new List<SplashScreenBase> { logo, loading };
        }

        static void Menu()
        {
            // The managers hang under a PersistentObject. Level scenes create no GameManager, so
            // GameManager.Instance in a level is this one.
            var managers = new GameObject("Managers").AddComponent<PersistentObject>();
            Child<GameManager>(managers, "GameManager");
            Child<Gestures>(managers, "Gestures");
            // Eight thumbnails, one for each registered level.
            Child<LevelPackEpisode1>(managers, "LevelPack").Thumbnails = new Material[8];
            Child<ServicesManager>(managers, "ServicesManager");
            Child<GooglePlayServicesManager>(managers, "GooglePlayServicesManager");
            new GameObject("GameConfig").AddComponent<GameConfig>();
            Music(new GameObject("Music").transform);
            Camera(Vector3.zero);
        }

        static void Level(int level)
        {
            new GameObject("GameConfig").AddComponent<GameConfig>();
            new GameObject("CurrentLevelState").AddComponent<CurrentLevelState>();
            Camera(new Vector3(0f, 2f, -10f));
            Music(new GameObject("Music").transform);
            new GameObject("PathFinder").AddComponent<NewPathFinder>();
            // The floor is centred at x 8, 24 wide and 1 thick. Its top is at y 0 and it spans x
            // -4 to 20, so it lies under both the start at the origin and the exit at x 12.
            var floor = new GameObject("Floor").AddComponent<BoxCollider>();
            floor.transform.position = new Vector3(8f, -0.5f, 0f);
            floor.size = new Vector3(24f, 1f, 8f);
            // Sellerio starts at the origin with gravity off and rotation frozen. The death test
            // expects a restart to put him back at x 0.
            var sellerio = new GameObject("Sellerio").AddComponent<Sellerio>();
            sellerio.gameObject.AddComponent<CharacterRotation>();
            sellerio.gameObject.AddComponent<MovedByBelt>();
            var body = sellerio.gameObject.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.constraints = RigidbodyConstraints.FreezeRotation;
            // The capsule is centred 0.55 up with height 1.1, so it stands from y 0 to 1.1 on top
            // of the floor.
            sellerio.mainCollider = Child<CapsuleCollider>(sellerio, "Collider");
            sellerio.mainCollider.center = new Vector3(0f, 0.55f, 0f);
            sellerio.mainCollider.radius = 0.25f;
            sellerio.mainCollider.height = 1.1f;
            Child<Animator>(sellerio, "Model").gameObject.AddComponent<SellerioEventsReceiver>();
            var sensor = sellerio.gameObject.AddComponent<ActionSensor>();
            sensor.Trigger = Child<TriggerHelper>(sellerio, "ActionSensor");
            sensor.Trigger.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            // The exit is at x 12. Its trigger sits 1 up and measures 1 × 2 × 2, covering x 11.5
            // to 12.5 and y 0 to 2, so moving Sellerio onto the exit's position puts him inside
            // it.
            var exit = new GameObject("Exit").AddComponent<SellerioExit>();
            exit.transform.position = new Vector3(12f, 0f, 0f);
            exit.TriggerCollider = Child<TriggerHelper>(exit, "Trigger");
            exit.TriggerCollider.transform.localPosition = Vector3.up;
            var box = exit.TriggerCollider.gameObject.AddComponent<BoxCollider>();
            box.size = new Vector3(1f, 2f, 2f);
            box.isTrigger = true;
            // Extras run before the marking below, so a Collectible or FullbodyScanner that a test
            // adds is found and stored with the level.
            if (LevelExtras != null)
                LevelExtras(level);
            // What a saved level keeps (Unity Serializer's mark on the scene's objects).
            foreach (var stored in new Component[] { sellerio, Object.FindObjectOfType<CurrentLevelState>(), Object.FindObjectOfType<Collectible>(), Object.FindObjectOfType<FullbodyScanner>() })
                if (stored != null)
                    stored.gameObject.AddComponent<StoreInformation>();
        }

        // The scene's own music (each scene has its MusicManager): one playlist of one song.
        static void Music(Component parent)
        {
            var song = new MusicSong();
            var source = parent.gameObject.AddComponent<AudioSource>();
            // 120 s of stereo at 44100 Hz, which is 44100 × 120 = 5,292,000 samples per channel.
            // The loading test checks that this source is playing.
            source.clip = AudioClip.Create("Theme", 44100 * 120, 2, 44100, false);
            Set(song, "source", source);
            var playlist = new MusicPlaylist();
            Set(playlist, "songs", new List<MusicSong> { song });
            Set(Child<MusicManager>(parent, "MusicManager"), "playlists", new List<MusicPlaylist> { playlist });
        }

        // A checkpoint scanner as the levels have it: detector, tap button, animator and the two light arcs.
        public static FullbodyScanner Scanner(Vector3 position)
        {
            var g = new GameObject("FullbodyScanner");
            // Built inactive so that none of the scanner's components start before the detector,
            // audio and children are wired. Activating it at the end starts them together.
            g.SetActive(false);
            g.transform.position = position;
            var scanner = g.AddComponent<FullbodyScanner>();
            scanner.Detector = Child<TriggerHelper>(scanner, "Detector");
            scanner.FullbodyScannerArcsAudio = g.AddComponent<AudioSource>();
            Host.AnimatorTransition(Child<Animator>(scanner, "Model"), "ScanNow", true, "Scanning");
            Child<AnimatedUVs>(scanner, "Floor");
            Child<GUIButtonObject>(scanner, "Button");
            // Each arc is the path Arc/cylinder/Cylinder, with a MeshRenderer on the last object.
            foreach (var arc in new[] { "Arc", "Arc2" })
                Child<MeshRenderer>(Child<Transform>(Child<Transform>(scanner, arc), "cylinder"), "Cylinder");
            g.SetActive(true);
            return scanner;
        }

        public static SpringCamera Camera(Vector3 position)
        {
            // The MainCamera tag is what lets Camera.main find this camera. The splash test checks
            // that GameManager took this same camera.
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.transform.position = position;
            camera.AddComponent<Camera>();
            return camera.AddComponent<SpringCamera>();
        }

        // Sellerio steps into the exit's trigger.
        public static void EnterExit()
        {
            // Moves the active Sellerio to the exit's origin (12, 0, 0), then runs 0.5 s so the
            // trigger fires and whatever follows the exit begins.
            GameManager.Instance.ActiveSellerio.transform.position = Object.FindObjectOfType<SellerioExit>().transform.position;
            Host.Run(0.5f);
        }


        // Starts at the main menu (as after the splash) and loads the level through GameManager.
        public static void StartLevel(int level, Action<int> extras = null)
        {
            // Register comes first because it clears LevelExtras.
            Register();
            LevelExtras = extras;
            // Loads scene 1 directly, skipping the splash. The 0.2 s run lets the managers start.
            Host.LoadScene(1);
            Host.Run(0.2f);
            // FirstLevelIndex + level picks the scene. The tests expect level 1 to be scene 3.
            GameManager.Instance.LoadLevel(GameManager.Instance.FirstLevelIndex + level);
            Host.Run(0.5f);
        }
    }

    public class LevelFlowTests : SceneTest
    {
        [Fact]
        public void SplashLoadsMainMenuWhereGameManagerStarts()
        {
            FlowScenes.Register();
            Host.LoadScene(0);
            Host.Run(0.5f);
            // The logo's 1 s time-out has not passed at 0.5 s. By 2 s both splash screens are done
            // and scene 1 is up.
            Assert.Equal(0, Application.loadedLevel);

            Host.Run(1.5f);
            Assert.Equal(1, Application.loadedLevel);
            // GameManager's start-up settings as the test expects them: a 30 fps target, one saved
            // game and a normal time scale.
            Assert.Equal(30, Application.targetFrameRate);
            Assert.Equal(1, LevelSerializer.MaxGames);
            Assert.Same(Camera.main, GameManager.Instance.MainCamera);
            Assert.Equal(1f, Time.timeScale);
        }

        static GuiObject LoadingScreen()
        {
            // Reads GameManager's private loadingScreen field by reflection. If the field is
            // renamed, GetField returns null and this call throws.
            return (GuiObject)typeof(GameManager).GetField("loadingScreen", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameManager.Instance);
        }

        [Fact]
        public void LoadLevelShowsLoadingScreenThenStartsTheLevel()
        {
            FlowScenes.Register();
            Host.LoadScene(1);
            Host.Run(0.2f);
            int started = 0;
            // Counting starts here, so the test must see exactly one LevelStartedEvent, the one
            // from the level it loads.
            EventManager.Register<LevelStartedEvent>(e => started++);

            GameManager.Instance.LoadLevel(3);
            // One frame after LoadLevel, loading is flagged, the loading screen is fading in and
            // time is paused at 0.
            Host.Step();
            Assert.True(GameManager.Instance.Loading);
            Assert.True(LoadingScreen().Opacity > 0f);
            Assert.Equal(0f, Time.timeScale);

            // After 1 s, scene 3 is in and the loading screen has faded to 0. Sellerio is the
            // active one and the camera's target, and the level's music plays.
            Host.Run(1f);
            var sellerio = Object.FindObjectOfType<Sellerio>();
            Assert.Equal(3, Application.loadedLevel);
            Assert.False(GameManager.Instance.Loading);
            Assert.Equal(0f, LoadingScreen().Opacity);
            Assert.Same(sellerio, GameManager.Instance.ActiveSellerio);
            Assert.Same(sellerio.gameObject, GameManager.Instance.ActiveCamera.Target);
            Assert.True(MusicManager.Instance.GetComponentInParent<AudioSource>().isPlaying);
            // CurrentLevel is the level number, not the scene index: scene 3 is level 1.
            Assert.Equal(1, GameState.CurrentLevel);
            Assert.Equal(1, started);
        }

        [Fact]
        public void GameModeSetsUpScannersAndCountdowns()
        {
            // In TSA mode the scanner starts disabled while its detector stays active.
            GameState.GameMode = (int)GameMode.TSA;
            FlowScenes.StartLevel(0, level => FlowScenes.Scanner(new Vector3(6f, 0f, 0f)));
            var scanner = Object.FindObjectOfType<FullbodyScanner>();
            Assert.False(scanner.IsEnabled);
            Assert.True(scanner.Detector.gameObject.activeSelf);

            GameState.GameMode = (int)GameMode.Countdown;
            // Assigned directly rather than through StartLevel. When RestartCurrentLevel runs the
            // builder again, the rebuilt level gets a Countdown instead of the scanner.
            FlowScenes.LevelExtras = level => new GameObject("Countdown").AddComponent<Countdown>();
            GameManager.Instance.RestartCurrentLevel();
            Host.Run(0.5f);
            Assert.True(Object.FindObjectOfType<Countdown>().IsEnabled);
        }

        [Fact]
        public void ExitRecordsTheRunAndLoadsTheNextLevel()
        {
            FlowScenes.StartLevel(1, level => Set(new GameObject("Wobling").AddComponent<Collectible>(), "collectibleId", "Wobling"));
            // After 2 s of play, the recorded best time is expected to fall between 2 and 3 s.
            Host.Run(2f);
            Object.FindObjectOfType<Collectible>().Collect();
            FlowScenes.EnterExit();

            // The exit stores the run for level 1, as a score of 4500, one collectible and the
            // time, and then loads scene 4, which is level 2.
            Assert.Equal(4500, GameState.GetLevelBestScore(1));
            Assert.Equal(1, GameState.GetLevelCollectedCount(1));
            Assert.InRange(GameState.GetLevelBestTime(1).TotalSeconds, 2.0, 3.0);
            Assert.Equal(4, Application.loadedLevel);
            Assert.Equal(2, GameState.CurrentLevel);
        }

        [Fact]
        public void PastTheFreeLevelsTheExitShowsTheDemoFinishedMenu()
        {
            var menus = new List<MenuInGameType>();
            FlowScenes.StartLevel(3);
            // Registered after StartLevel, so only menus shown by the exit are recorded. The list
            // must hold DemoFinished and nothing else.
            EventManager.Register<DisplayMenuEvent>(e => menus.Add(e.MenuType));
            FlowScenes.EnterExit();
            Assert.Equal(new[] { MenuInGameType.DemoFinished }, menus);
            // Level 3 is scene 5. Its exit shows the menu and no other scene is loaded.
            Assert.Equal(5, Application.loadedLevel);
        }

        [Fact]
        public void AfterTheLastLevelTheCreditsRoll()
        {
            // Level 7 is the last of the eight, scene 9. The credits start inactive and are
            // reachable only through ReferencesHelper's credits field.
            FlowScenes.StartLevel(7, level =>
            {
                var credits = new GameObject("Credits").AddComponent<Credits>();
                credits.Roll = Child<Transform>(credits, "Roll");
                credits.gameObject.SetActive(false);
                Set(new GameObject("References").AddComponent<ReferencesHelper>(), "credits", credits);
            });
            FlowScenes.EnterExit();

            var roll = Object.FindObjectOfType<Credits>();
            // The credits roll in place: Roll has moved up and scene 9 stays loaded.
            Assert.Equal(CreditsState.Rolling, roll.GetState());
            Assert.True(roll.Roll.localPosition.y > 0f);
            Assert.Equal(9, Application.loadedLevel);
        }

        static void Kill()
        {
            // The hazard kills Sellerio with no delay. The 0.5 s run lets the death lead to the
            // reload.
            new GameObject("Hazard").AddComponent<KillSellerioWithDelay>().KillSellerio(0f);
            Host.Run(0.5f);
        }

        [Fact]
        public void DeathRestartsTheLevelWithoutCheckpoint()
        {
            FlowScenes.StartLevel(1);
            var first = GameManager.Instance.ActiveSellerio;
            // Sellerio is moved to x 5 with no checkpoint saved, so the death reloads the level
            // from its start.
            first.transform.position = new Vector3(5f, 0f, 0f);
            Host.Run(1f);
            Kill();

            Assert.Equal(3, Application.loadedLevel);
            // Uses == rather than Assert.Null: a destroyed Unity object equals null through
            // UnityEngine.Object's operator, while Assert.Null checks the plain reference.
            Assert.True(first == null);
            Assert.Equal(0f, GameManager.Instance.ActiveSellerio.transform.position.x);
            // The level timer restarts with the level.
            Assert.InRange(GameState.CurrentLevelTime.TotalSeconds, 0.0, 0.5);
        }

        [Fact]
        public void DeathReturnsToTheScannersCheckpoint()
        {
            FlowScenes.StartLevel(1, level =>
            {
                FlowScenes.Scanner(new Vector3(3f, 0f, 0f));
                Set(new GameObject("Wobling").AddComponent<Collectible>(), "collectibleId", "Wobling");
            });
            Object.FindObjectOfType<Collectible>().Collect();
            // Tapping the scanner's button starts the scan. After 8 s a save exists and Sellerio
            // stands near the scanner at x 3.
            Object.FindObjectOfType<FullbodyScanner>().GetComponentInChildren<GUIButtonObject>().Clicked();
            Host.Run(8f);
            Assert.True(LevelSerializer.SaveGameExists);
            float saved = GameManager.Instance.ActiveSellerio.transform.position.x;
            Assert.InRange(saved, 2.5f, 3.5f);

            // Moved past the checkpoint to x 8 before dying, so a position near 3 after the reload
            // can only come from the save.
            GameManager.Instance.ActiveSellerio.transform.position = new Vector3(8f, 0f, 0f);
            Kill();
            Host.Run(0.5f);

            Assert.Equal(3, Application.loadedLevel);
            // The precision of 2 means equal to two decimal places. The reload also keeps the
            // collected count, leaves no Collectible in the scene and keeps the timer past 8 s.
            Assert.Equal(saved, GameManager.Instance.ActiveSellerio.transform.position.x, 2);
            Assert.Equal(1, CurrentLevelState.Instance.CollectedCount);
            Assert.Null(Object.FindObjectOfType<Collectible>());
            Assert.True(GameState.CurrentLevelTime.TotalSeconds > 8.0);
        }

        [Fact]
        public void CountdownTimeOutKillsAndRestartsDespiteCheckpoint()
        {
            GameState.GameMode = (int)GameMode.Countdown;
            FlowScenes.StartLevel(0, level => new GameObject("Countdown").AddComponent<Countdown>());
            GameManager.Instance.ActiveSellerio.transform.position = new Vector3(5f, 0f, 0f);
            Host.Run(0.5f);
            // With a save at x 5 in place, a later return to x 0 can only be a full restart.
            GameManager.Instance.SaveGame();
            // The level clock jumps to 149 s. The test expects the countdown to run out within the
            // next 4 s of play.
            GameState.CurrentLevelTime = TimeSpan.FromSeconds(149);
            Host.Run(2f);
            // After 2 s Sellerio is still at x 5. After 2 more seconds the level has restarted at
            // x 0 rather than at the save.
            Assert.Equal(5f, GameManager.Instance.ActiveSellerio.transform.position.x);

            Host.Run(2f);
            Assert.Equal(0f, GameManager.Instance.ActiveSellerio.transform.position.x);
        }
    }
}
