/*
 * Runs the level lifecycle as a singleton. It loads scenes either asynchronously or from a
 * serialized checkpoint, behind a fading loading screen. Once a scene is ready it re-initializes
 * the camera, the player character, collectibles, timers, the audio fade-in and input device
 * handling. LoadLevel or LoadSavedGame sets loading and freezes time; UpdateGame polls the async
 * load; InitializeLevel, reached from that poll, from Start or from LevelSerializer's Deserialized
 * event, clears loading and restarts time. While a level runs, UpdateGame advances the level
 * timer, fades volume in and routes taps, pinches and gamepad holds to GUI objects, the character
 * and the camera. Exit, death and collectible events update saved progress and decide whether to
 * continue, restart or resume.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using InControl;
using UnityEngine.Cloud.Analytics;
using UnityEngine.Advertisements;
using Assets.Scripts.Events;
using Assets.Scripts.Managers;
using Debug = UnityEngine.Debug;

public class GameManager : Singleton<GameManager>
{
    public const float GamepadThreshold = 0.8f;
    public readonly bool PreventDeviceFromSleeping = true;
    /// <summary>
    /// Number of levels playable without the purchase checked in IsLevelAccessible; zero makes
    /// every level accessible.
    /// </summary>
    public int FreeLevelsCount = 4;
    public bool LookOnTrigger = true;
    [SerializeField]
    private float volumeFadeIn = 4f;
    private const string SaveGameName = "checkpoint";

    /// <summary>
    /// Plane through the origin facing -z, so world taps are projected onto z = 0 in CheckClicked.
    /// </summary>
    private Plane xyPlane;
    private bool useSpecularShaders = true;
    private bool usePostprocess = true;
    /// <summary>
    /// Maps each material whose shader ResolveShaders replaced to the shader it had before its
    /// first replacement, so revertMaterials can put it back; created lazily on the first swap.
    /// </summary>
    Dictionary<Material, Shader> _originalShaders;

    public bool UseSpecularShaders
    {
        get
        {
            return useSpecularShaders;
        }

        set
        {
            // ResolveShaders runs only on a real change, so repeated assignments of the same value
            // don't rescan every renderer.
            if (useSpecularShaders != value)
            {
                useSpecularShaders = value;
                ResolveShaders();
            }
        }
    }

    public bool UsePostprocess
    {
        get
        {
            return usePostprocess;
        }

        set
        {
            if (usePostprocess != value)
            {
                // Only stores the flag; no effects are switched here.
                usePostprocess = value;
            }
        }
    }

    void ResolveShaders()
    {
        // Turning specular on restores the recorded originals rather than swapping in the other
        // direction.
        if (useSpecularShaders)
        {
            revertMaterials();
        }
        else
        {
            // Each row pairs two shader names: column 0 is the plain shader and column 1 is its
            // specular counterpart.
            string[,] shaders = {
                                    { "Telmeren.cc/Tiles", "Telmeren.cc/TilesSpecular" },
                                    { "Mobile/Diffuse", "Telmeren.cc/SpecularVertex" },
                                    { "Telmeren.cc/ActiveObject", "Telmeren.cc/ActiveObjectSpecular" },
                                    { "Telmeren.cc/ActiveObjectIllumi", "Telmeren.cc/ActiveObjectIllumiSpecular" },
                                    { "Self-Illumin/Diffuse", "Telmeren.cc/Self-IlluminSpecular" },
                                    { "Transparent/Cutout/Diffuse", "Telmeren.cc/TransparentCutoffSpecular" },
                                    { "Telmeren.cc/PulsingSelf-Illumin", "Telmeren.cc/PulsingSelf-IlluminSpecular" } 
                                };

            // Inside this branch useSpecularShaders is false, so desiredFrom is 1 and desiredTo is
            // 0: materials on a column-1 shader are moved to the column-0 shader of the same row.
            int desiredFrom = useSpecularShaders ? 0 : 1;
            int desiredTo = 1 - desiredFrom;
            int totalRenderers = 0;
            int swappedRenderers = 0;
            // FindObjectsOfTypeAll also returns inactive objects, so renderers that are currently
            // disabled get swapped as well.
            Renderer[] renderers = Resources.FindObjectsOfTypeAll<Renderer>();

            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i] == null || renderers[i].sharedMaterial == null || renderers[i].sharedMaterial.shader == null)
                    continue;

                totalRenderers++;

                for (int j = 0; j < shaders.GetLength(0); j++)
                {
                    // Stops scanning a material that already uses the target shader, so a second
                    // pass leaves it alone.
                    if (renderers[i].sharedMaterial.shader.name == shaders[j, desiredTo])
                        break;

                    if (renderers[i].sharedMaterial.shader.name == shaders[j, desiredFrom])
                    {
                        if (_originalShaders == null)
                            _originalShaders = new Dictionary<Material, Shader>();

                        Shader shader = null;

                        // TryGetValue keeps only the first original per material, so later passes
                        // never overwrite the true original with an already swapped shader.
                        if (!_originalShaders.TryGetValue(renderers[i].sharedMaterial, out shader))
                            _originalShaders.Add(renderers[i].sharedMaterial, renderers[i].sharedMaterial.shader);


                        // Changing sharedMaterial affects every renderer sharing that material, so
                        // a shared material is recorded and swapped once and later renderers hit
                        // the break above.
                        renderers[i].sharedMaterial.shader = Shader.Find(shaders[j, desiredTo]);
                        swappedRenderers++;
                        break;
                    }
                }
            }

            if (Debug.isDebugBuild)
                Debug.Log("Completed. " + totalRenderers + "/" + renderers.Length + " renderers processed. " + swappedRenderers + " shaders swapped.");
        }
    }

    private bool gamePadUsed;
    public bool GamePadUsed
    {
        get
        {
            return gamePadUsed;
        }
        set
        {
            gamePadUsed = value;
            // The marker is looked up per scene in InitializeLevel and may be missing, hence the
            // null check; it is hidden while the gamepad is in use and shown otherwise.
            if (movementMarker != null)
                movementMarker.SetActive(!gamePadUsed);
        }
    }


    public Sellerio ActiveSellerio { get; private set; }

    public Camera MainCamera { get; private set; }

    public SpringCamera ActiveCamera { get; private set; }

    GameObject movementMarker;
    private GuiManager guiManager;

    private Vector3 clickPosition;
    private bool doubleClick;

    public Texture2D blackTexture;

    public Texture2D loadingTexture;

    public List<Texture2D> loadingTextures;

    public bool MainScene = false;

    private GuiContainer loadingScreen;
    private bool loading;
    public bool Loading { get { return loading; } }

    public bool CountLevelTime { get; set; }

    public int FirstLevelIndex = 2;


    bool startLevelOnInfoScreen = false;
    AsyncOperation levelLoad;

    public int CurrentLevelIndex
    {
        get
        {
            // Scene indices below FirstLevelIndex are not levels. With FirstLevelIndex 2, scene 5
            // gives 3, scene 1 gives -1, and scene 0 gives -2.
            int index = Application.loadedLevel - FirstLevelIndex;
            // Scenes past the last level in the pack also report -1.
            if (index >= LevelPack.Instance.Levels.Count)
                index = -1;
            return index;
        }
    }
    public TimeSpan LastLevelTime { get; private set; }
    public int LastLevelCollectibles { get; private set; }
    public int LastLevelScore { get; private set; }

    /// <summary>
    /// Cleared only by RestartCurrentLevel, so a restart keeps the checkpoint; InitializeLevel sets
    /// it back to true after use.
    /// </summary>
    bool deleteSavesOnLoad = true;

    bool gameRunning;
    private bool pausedCalled;
    public bool HoldGamepadMovement { get; set; }
    /// <summary>
    /// Set when a level initializes so the next UpdateGame adds no time and handles no input.
    /// </summary>
    private bool skipFrame;

    //Volume fade in at the start of the level
    private bool volumeFadingIn;
    private float volumeFadeInTime;

    private float pinchStartZoom;

    ProgressBar progressBar;

    public bool OverrideLanguage = false;
    public LanguageCode LanguageCode = LanguageCode.EN;

    protected override void InitSingleton()
    {
        // Both control profiles exist before any scene callback; ActiveDeviceChanged later picks
        // which one Controls points to.
        gamepadControls = new GamepadProfile();
        remoteControls = new RemoteProfile();
    }

    void Start()
    {
        //Disable vSync
        Application.targetFrameRate = 30;
        if (Debug.isDebugBuild)
            Debug.Log("Application.targetFrameRate " + Application.targetFrameRate);

        QualitySettings.vSyncCount = 0;
        if (Debug.isDebugBuild)
            Debug.Log("QualitySettings.vSyncCount " + QualitySettings.vSyncCount);

        QualitySettings.antiAliasing = 0;
        if (Debug.isDebugBuild)
            Debug.Log("QualitySettings.antiAliasing " + QualitySettings.antiAliasing);

        if (Debug.isDebugBuild)
            Debug.Log("QualitySettings.GetQualityLevel() " + QualitySettings.GetQualityLevel());

        // Quality level 5 gets no shadow cascades and a 15-unit shadow distance.
        if (QualitySettings.GetQualityLevel() == 5)
        {
            QualitySettings.shadowCascades = 0;
            QualitySettings.shadowDistance = 15;
            if (Debug.isDebugBuild)
                Debug.Log("QualitySettings.shadowCascades " + QualitySettings.shadowCascades);

            if (Debug.isDebugBuild)
                Debug.Log("QualitySettings.shadowDistance " + QualitySettings.shadowDistance);
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        if (Debug.isDebugBuild)
            Debug.Log("Screen.sleepTimeout " + Screen.sleepTimeout);

        Application.backgroundLoadingPriority = ThreadPriority.Low;
        if (PreventDeviceFromSleeping)
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

        if (OverrideLanguage)
            Language.SwitchLanguage(LanguageCode);

        // A playable level is expected to contain a CurrentLevelState; only logged, loading
        // continues.
        if (CurrentLevelIndex >= 0 && !CurrentLevelState.Exists)
            Debug.LogError("CurrentLevelState missing");

        guiManager = GuiManager.Instance;
        gui3Manager = new Gui3Manager();
        pausableEnemies = new List<IPausableEnemy>();
        inputCaptured = new List<GameBaseBehaviour>();

        LevelSerializer.SaveResumeInformation = false;
        LevelSerializer.AsyncSceneLoad = true;
        LevelSerializer.MaxGames = 1;
        // Loading a checkpoint ends in LevelSerializer_Deserialized, and LevelLoading shows the
        // loading screen for the scene being restored.
        LevelSerializer.Deserialized += LevelSerializer_Deserialized;
        LevelSerializer.LevelLoading += OnLevelLoading;
        xyPlane = new Plane(-Vector3.forward, Vector3.zero);

        // Builds the loading overlay with the default picture; index 0 is the first level slot of
        // loadingTextures.
        PrepareGUI(0);

        EventManager.Register<ExitEnteredEvent>(ExitEntered);
        EventManager.Register<SellerioKilledEvent>(SellerioKilled);
        EventManager.Register<CollectibleCollectedEvent>(CollectibleCollected);

        // Time stays frozen until InitializeLevel sets the scale back to 1.
        Time.timeScale = 0f;
        UsePostprocess = GameState.UsePostprocessEffects;
        // The scene open at startup is initialized directly, because no LoadLevel call preceded
        // it.
        InitializeLevel(false);

        UseSpecularShaders = GameState.UseSpecularShaders;

        AnalyticsResult analyticsResult = UnityAnalytics.StartSDK("YOUR_ANALYTICS_PROJECT_ID");
        if (analyticsResult != AnalyticsResult.Ok)
            Debug.Log("WARNING, ANALYTICS FAILED TO INITIALIZE - " + analyticsResult);
        else
            Debug.Log("Analytics are initialized - server side confirmed init");

        UnityAnalytics.SetUserId(SystemInfo.deviceUniqueIdentifier);
        Soomla.Store.SoomlaStore.Initialize();
    }

    void ControllerModified(InputDevice obj)
    {
        // Attach and detach both re-evaluate the connection from the full device list rather than
        // from the single device passed in.
        GamepadConnected = IsGamepadConnected();
    }

    void OnDestroy()
    {
        // Mirrors the registrations in Start and InitializeLevel so the destroyed singleton
        // receives no more callbacks.
        EventManager.Unregister<ExitEnteredEvent>(ExitEntered);
        EventManager.Unregister<SellerioKilledEvent>(SellerioKilled);
        EventManager.Unregister<CollectibleCollectedEvent>(CollectibleCollected);
        InControl.InputManager.OnDeviceAttached -= ControllerModified;
        InControl.InputManager.OnDeviceDetached -= ControllerModified;
        InControl.InputManager.OnActiveDeviceChanged -= ActiveDeviceChanged;
    }

    void LevelSerializer_Deserialized()
    {
        // A restored checkpoint skips camera reset, timer reset and save clearing because resumed
        // is true.
        InitializeLevel(true);
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
            GamePaused();
        else
            GameResumed();
    }

    void GamePaused()
    {
        // Persistent progress is written on every pause, whether or not a level is running.
        GameState.SaveData();

        if (gameRunning)
        {
            // Only a running level writes a checkpoint; GameResumed deletes it again once the app
            // returns.
            LevelSerializer.Checkpoint();
            pausedCalled = true;
        }
    }


    void GameResumed()
    {
        if (pausedCalled)
        {
            LevelSerializer.DeleteCheckpoint();
        }
    }

    void ExitGame()
    {
        GameState.SaveData();
        Application.Quit();
    }

    public void LoadLevel(int idx, bool useLoadingScreen = true)
    {
        // A second request during a load is ignored.
        if (loading)
            return;

        // Setting this to true runs revertMaterials, so swapped materials regain their original
        // shaders before the scene changes; InitializeLevel reapplies the stored option
        // afterwards.
        UseSpecularShaders = true;
        Time.timeScale = 0f;

        // Converts the scene index to a level slot to choose the loading picture. Scene 1 gives
        // -1, which falls back to the default texture.
        PrepareGUI(idx - FirstLevelIndex);

        if (useLoadingScreen)
            loadingScreen.FadeIn(0.4f);

        // Enemy registrations belong to the scene being left.
        pausableEnemies.Clear();

        MusicManager.Instance.Stop();
        MusicManager.Instance.Mute();

        if (Debug.isDebugBuild)
            levelLoadSw = Stopwatch.StartNew();

        loading = true;
        // UpdateGame polls this operation each frame and calls InitializeLevel(false) once it
        // reports isDone.
        levelLoad = Application.LoadLevelAsync(idx);
    }

    private void StartNewGame()
    {
        LoadLevel(FirstLevelIndex);
    }

    void PrepareGUI(int loadingScreenIndex)
    {
        // Only one loading container is kept in the GUI manager at a time.
        if (loadingScreen != null)
            guiManager.RemoveObject(loadingScreen);

        GuiFullScreenTexture black = new GuiFullScreenTexture(blackTexture, ScaleMode.StretchToFill);
        black.ZIndex = 0;

        Texture2D loadingTextureToDisplay = loadingTexture;
        // Uses the per-level picture only when the index is in range and the slot is filled.
        // Otherwise loadingTexture is shown, as for the menu at index -1.
        if ((loadingTextures != null) && (loadingScreenIndex >= 0) && (loadingScreenIndex < loadingTextures.Count) && (loadingTextures[loadingScreenIndex] != null))
        {
            loadingTextureToDisplay = loadingTextures[loadingScreenIndex];
        }

        GuiFullScreenTexture loading = new GuiFullScreenTexture(loadingTextureToDisplay, ScaleMode.ScaleAndCrop);
        loading.ZIndex = 1;

        // The bar is sized from the screen. At 1920x1080: x = 960 - 240 = 720, y = 1080 - 216 =
        // 864, width 640, height 81.
        progressBar = new ProgressBar(new Rect(Screen.width / 2 - Screen.width / 8, Screen.height - Screen.height * 0.2f, Screen.width / 3f, Screen.height * 0.075f));
        progressBar.ZIndex = 2;

        loadingScreen = new GuiContainer();
        loadingScreen.AddObject(black);
        loadingScreen.AddObject(loading);
        loadingScreen.AddObject(progressBar);
        // Starts invisible; FadeIn in LoadLevel or OnLevelLoading reveals it and InitializeLevel
        // fades it out.
        loadingScreen.Opacity = 0f;
        // Z 1000 keeps the overlay above other GUI objects, while the child ZIndex values 0 to 2
        // stack black, picture and bar inside it.
        loadingScreen.ZIndex = 1000;

        guiManager.AddObject(loadingScreen);
    }

    public void quitBtn_Click(object sender, EventArgs e)
    {
        ExitGame();
    }

    public void newGameBtn_Click(object sender, EventArgs e)
    {
        StartNewGame();
    }

    public void continueBtn_Click(object sender, EventArgs e)
    {
        // A serialized checkpoint takes priority. Without one, the last level recorded in
        // GameState is reloaded from its start; CurrentLevel 2 loads scene 4 when FirstLevelIndex
        // is 2.
        if (LevelSerializer.SaveGameExists)
        {
            LoadSavedGame();
        }
        else if (GameState.CurrentLevel >= 0)
        {
            LoadLevel(GameState.CurrentLevel + FirstLevelIndex);
        }
    }

    private void OnLevelLoading(string sceneName)
    {
        // Finds the pack slot whose scene name matches, to show that level's loading picture. With
        // no match, the existing container is kept and still faded in.
        for (int i = 0; i < LevelPack.Instance.Levels.Count; i++)
        {
            if (LevelPack.Instance.Levels[i].SceneName.Equals(sceneName))
            {
                PrepareGUI(i);
                break;
            }
        }

        loadingScreen.FadeIn(0.4f);
    }

    public void LoadSavedGame()
    {
        // Only the first save in the player's list is loaded; with an empty list nothing happens
        // and loading stays false.
        var saveList = LevelSerializer.SavedGames[LevelSerializer.PlayerName];
        if (saveList.Count > 0)
        {
            // Same preparation as LoadLevel, but levelLoad stays null, so UpdateGame just waits
            // until the Deserialized event runs InitializeLevel(true).
            loading = true;
            Time.timeScale = 0f;

            pausableEnemies.Clear();

            MusicManager.Instance.Stop();
            MusicManager.Instance.Mute();

            UseSpecularShaders = true;

            saveList[0].Load();
        }
    }

    protected void ClearSavedGames()
    {
        var saveList = LevelSerializer.SavedGames[LevelSerializer.PlayerName];
        if (saveList.Count > 0)
        {
            LevelSerializer.SavedGames[LevelSerializer.PlayerName].Clear();
            // Persists the emptied list, so the checkpoint is gone after a restart of the app too.
            LevelSerializer.SaveDataToPlayerPrefs();
        }
    }

    public void RestartCurrentLevel()
    {
        deleteSavesOnLoad = false;
        LoadLevel(Application.loadedLevel, true);
    }

    public void ExitToMenu()
    {
        // Scene 1 is the scene for which CurrentLevelIndex reports -1, the case InitializeLevel
        // treats as the main menu.
        LoadLevel(1);
    }

    private void InitializeLevel(bool resumed)
    {
        loading = false;
        levelLoad = null;
        // Per-level flags reset here; assigning the fields directly skips the
        // UpdateGuiVisibilityEvent their properties fire.
        sellerioKilled = false;
        cinematicsDisplayed = false;
        menuDisplayed = false;
        levelFinishedDisplayed = false;

        UseSpecularShaders = GameState.UseSpecularShaders;
        loadingScreen.FadeOut(0.4f);
        CountLevelTime = true;

        MainCamera = Camera.main;
        // InitializeLevel requires Camera.main in every scene, since MainCamera is dereferenced
        // here without a check.
        ActiveCamera = MainCamera.GetComponent<SpringCamera>();

        Time.timeScale = 1f;
        if (Application.loadedLevel >= FirstLevelIndex)
        {
            if (NewPathFinder.Exists)
                NewPathFinder.Instance.Initialize();

            ActiveSellerio = (Sellerio)FindObjectOfType(typeof(Sellerio));
            // A resumed checkpoint keeps the camera state the serializer restored.
            if (ActiveCamera != null && !resumed)
            {
                if (ActiveSellerio != null)
                    ActiveCamera.SetTarget(ActiveSellerio.gameObject);

                // Set only by LoadNextLevel: after finishing a level, the start hover board takes
                // over instead of a plain camera reset.
                if (startLevelOnInfoScreen && LevelStartHoverBoard.Exists)
                    LevelStartHoverBoard.Instance.LevelStarted();
                else
                    ActiveCamera.ResetPosition();
            }

            // Destroys every collectible that CurrentLevelState already marks as collected, so
            // items picked up before a checkpoint do not reappear.
            for (int i = Collectibles.AllCollectibles.Count - 1; i >= 0; i--)
            {
                var collectible = Collectibles.AllCollectibles[i];
                if (CurrentLevelState.Exists && CurrentLevelState.Instance.IsCollected(collectible.CollectibleId))
                {
                    Destroy(collectible.gameObject);
                }
            }

            if (!resumed)
            {
                // A fresh start resets the level timer and records the level for the Continue
                // button.
                GameState.CurrentLevelTime = TimeSpan.Zero;
                GameState.CurrentLevel = CurrentLevelIndex;

                if (deleteSavesOnLoad)
                    ClearSavedGames();
            }

            // Input captures from the previous scene are dropped.
            inputCaptured.Clear();

            gameRunning = true;
            skipFrame = true;
        }
        else
        {
            gameRunning = false;
        }

        GameState.SaveData();


        // Both volumes start at 0 and UpdateGame ramps them up over volumeFadeIn seconds.
        MusicManager.Instance.MusicVolume = 0f;
        MusicManager.Instance.SfxVolume = 0f;

        if (!resumed)
            MusicManager.Instance.PlayPlaylist(MusicManager.Instance.StartPlaylist);

        volumeFadingIn = true;
        volumeFadeInTime = 0f;
        if (Debug.isDebugBuild)
            Debug.Log("Setting music volume: " + GameState.MusicVolume);
        if (Debug.isDebugBuild)
            Debug.Log("Setting sound volume: " + GameState.SfxVolume);

        EventManager.FireEvent(new LevelStartedEvent(this));

        // Index -1 reports the main menu. Any other index reports Level_Started with a 1-based
        // number, so index 0 sends "1".
        if (CurrentLevelIndex + 1 == 0)
            EventManager.FireEvent(new EventSendAnalyticsEvent(this, ServicesManager.AnalyticsEvent.MainMenu_Displayed, new Dictionary<string, object>()));
        else
            EventManager.FireEvent(new EventSendAnalyticsEvent(this, ServicesManager.AnalyticsEvent.Level_Started, new Dictionary<string, object>() { { "Level", "" + (CurrentLevelIndex + 1) } }));

        deleteSavesOnLoad = true;
        startLevelOnInfoScreen = false;
        levelFinishedDisplayed = false;
        // Removing the handlers before adding them keeps exactly one subscription although this
        // runs on every level load.
        InputManager.OnDeviceAttached -= ControllerModified;
        InputManager.OnDeviceDetached -= ControllerModified;
        InputManager.OnActiveDeviceChanged -= ActiveDeviceChanged;
        InputManager.OnDeviceAttached += ControllerModified;
        InputManager.OnDeviceDetached += ControllerModified;
        InputManager.OnActiveDeviceChanged += ActiveDeviceChanged;
        // The assignment fires UpdateGuiVisibilityEvent, and the explicit ActiveDeviceChanged call
        // picks the control profile without waiting for a device event.
        GamepadConnected = IsGamepadConnected();
        ActiveDeviceChanged(InputManager.ActiveDevice);
        movementMarker = GameObject.Find("MovementMarker");

        switch (GameState.GameMode)
        {
            case (int)GameMode.Invisible:
                break;
            case (int)GameMode.TSA:
                // In this mode scanners are switched off but their detector objects are activated.
                foreach (FullbodyScanner fbs in FindObjectsOfType<FullbodyScanner>())
                {
                    fbs.IsEnabled = false;
                    fbs.Detector.gameObject.SetActive(true);
                }
                break;
            case (int)GameMode.Countdown:
                foreach (Countdown cd in FindObjectsOfType<Countdown>())
                {
                    cd.IsEnabled = true;
                }
                break;
            default:
                break;
        }
    }

    void ActiveDeviceChanged(InputDevice device)
    {
        // Defaults to the gamepad profile; only the checks below can switch to the remote profile.
        Controls = gamepadControls;

        if (device == null || device == InputDevice.Null || device.IsUnknown)
            return;

        UnityInputDevice unityDevice = device as UnityInputDevice;
        // Non-joystick and unknown devices keep the gamepad profile.
        if (unityDevice == null || unityDevice.Profile == null || !unityDevice.Profile.IsJoystick)
            return;

        // has we have full controler, use that
        if (unityDevice.Profile.ButtonCount >= 4)
            return;

        // otherwise use remote
        Controls = remoteControls;
        return;
    }

    void ExitEntered(ExitEnteredEvent evt)
    {
        // An exit reached while a scene is loading is ignored.
        if (loading)
            return;

        if (Debug.isDebugBuild)
            Debug.Log("Exit Entered");

        EventManager.FireEvent(new EventSendAnalyticsEvent(this, ServicesManager.AnalyticsEvent.Level_Completed, new Dictionary<string, object>() {
        { "Level", "" + (CurrentLevelIndex + 1) },
        { "Score", CurrentLevelState.Instance.GetScore(true).ToString() },
        { "Total_Time_s", GameState.CurrentLevelTime.TotalSeconds.ToString() },
        { "Woblings_Saved", CurrentLevelState.Instance.CollectedCount.ToString() }
        }));
        int score = CurrentLevelState.Instance.GetScore(true);

        // Marks the current level as unlocked.
        GameState.SetLevelUnlocked(CurrentLevelIndex, true);
        GameState.UpdateLevelBestTime(CurrentLevelIndex, GameState.CurrentLevelTime);
        GameState.UpdateLevelBestCollectibles(CurrentLevelIndex, CurrentLevelState.Instance.CollectedCount);
        GameState.UpdateLevelBestScore(CurrentLevelIndex, score);
        GameState.SaveData();
        // A level counts as done when its best time is non-zero; collected totals add up over all
        // levels. Both feed the live tile.
        int levelsDone = 0, woblingsSaved = 0;
        for (int i = 0; i < LevelPack.Instance.Levels.Count; i++)
        {
            if (GameState.GetLevelBestTime(i) != TimeSpan.Zero)
                levelsDone++;
            woblingsSaved += GameState.GetLevelCollectedCount(i);
        }
        LiveTilesManager.UpdateLiveTile(levelsDone, woblingsSaved);

        // Kept for the finish screen after gameRunning stops the timer.
        LastLevelTime = GameState.CurrentLevelTime;
        LastLevelCollectibles = CurrentLevelState.Instance.CollectedCount;
        LastLevelScore = score;

        // The achievement needs every level to have a recorded best time at or under its par time.
        // One unplayed level (zero best time) or one slow level cancels it.
        bool condor = true;
        for (int i = 0; i < LevelPack.Instance.Levels.Count; i++)
        {
            if (GameState.GetLevelBestTime(i).Equals(TimeSpan.Zero) || GameState.GetLevelBestTime(i) > LevelPack.Instance.Levels[i].ParTime)
            {
                condor = false;
                break;
            }
        }
        if (condor)
        {
            EventManager.FireEvent(new EventAchievementReachedPlace(this, AchievementType.Condor));
        }

        // Stops UpdateGame from adding further level time.
        gameRunning = false;

        // The finish hover board, when present, decides when to move on; otherwise the next level
        // loads at once.
        if (LevelFinishHoverBoard.Exists)
            LevelFinishHoverBoard.Instance.LevelFinished();
        else
            LoadNextLevel();
    }

    public bool IsLevelAccessible(int levelIndex)
    {
        // With FreeLevelsCount 4, indices 0 to 3 are open and index 4 needs the purchase.
        if (FreeLevelsCount == 0 || levelIndex < FreeLevelsCount || SellerioStoreHandler.IsMoreLevelsPurchased())
        {
            return true;
        }

        return false;
    }

    public void LoadNextLevel(bool useLoadingScreen = true)
    {
        // Finishing the last pack level runs the ending instead of loading.
        if (CurrentLevelIndex == LevelPack.Instance.Levels.Count - 1)
        {
            GameFinished();
            return;
        }

        int nextID = CurrentLevelIndex + 1;
        if (IsLevelAccessible(nextID))
        {
            // Makes InitializeLevel hand the start of the next level to the start hover board.
            startLevelOnInfoScreen = true;
            LoadLevel(nextID + FirstLevelIndex, useLoadingScreen);
        }
        else
        {
            // A locked next level ends the free part: an optional trailer, then the DemoFinished
            // menu.
            if (Singleton<GameConfig>.Instance.VideoPlaybackEnabled)
                Handheld.PlayFullScreenMovie("FullVersionTrailer.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
            EventManager.FireEvent(new DisplayMenuEvent(this, MenuInGameType.DemoFinished));
        }
    }

    void GameFinished()
    {
        if (Singleton<GameConfig>.Instance.VideoPlaybackEnabled)
            Handheld.PlayFullScreenMovie("Outro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
        // Credits play only when a ReferencesHelper with a Credits object is present.
        if (ReferencesHelper.Exists && ReferencesHelper.Instance.Credits != null)
        {
            ReferencesHelper.Instance.Credits.gameObject.SetActive(true);
            ReferencesHelper.Instance.Credits.Play();
        }
    }

    void UpdateGame()
    {
        // While loading, only the progress bar updates; gameplay, timer and input are skipped.
        if (loading)
        {
            if (levelLoad != null)
            {
                progressBar.SetProgress(levelLoad.progress);
                if (levelLoad.isDone)
                {
                    // The stopwatch exists only in debug builds and times first the scene load,
                    // then InitializeLevel.
                    if (levelLoadSw != null)
                    {
                        Debug.Log("LevelLoad: " + levelLoadSw.Elapsed.TotalSeconds);
                        levelLoadSw.Reset();
                        levelLoadSw.Start();
                    }

                    InitializeLevel(false);

                    if (levelLoadSw != null)
                    {
                        Debug.Log("InitializeLevel: " + levelLoadSw.Elapsed.TotalSeconds);
                        levelLoadSw.Stop();
                        levelLoadSw = null;
                    }
                }
            }

            return;
        }
        else
        {
            // Skips exactly one update after initialization, so that frame adds no time and
            // handles no input.
            if (skipFrame)
            {
                skipFrame = false;
                return;
            }

            // CountLevelTime lets other code halt the timer without stopping the level; deltaTime
            // is 0 while timeScale is 0, so a paused game adds nothing.
            if (gameRunning && CountLevelTime)
                GameState.CurrentLevelTime += TimeSpan.FromSeconds(Time.deltaTime);

            if (volumeFadingIn)
            {
                volumeFadeInTime += Time.deltaTime;
                // While muted, volumes stay at 0 but the fade time keeps advancing.
                if (!MusicManager.Instance.IsMuted)
                {
                    // Lerp clamps its fraction at 1. With MusicVolume 80 and a 4 s fade, after 2 s
                    // the level is Lerp(0, 0.8, 0.5) = 0.4.
                    MusicManager.Instance.MusicVolume = Mathf.Lerp(0, GameState.MusicVolume / 100f, volumeFadeInTime / volumeFadeIn);
                    MusicManager.Instance.SfxVolume = Mathf.Lerp(0, GameState.SfxVolume / 100f, volumeFadeInTime / volumeFadeIn);
                }
                if (volumeFadeInTime >= volumeFadeIn)
                {
                    volumeFadingIn = false;
                }
            }

            HandleInput();
        }
    }

    protected virtual void Update()
    {
        // InputRecorder.fixed_update selects whether Update or FixedUpdate drives the game, so
        // only one of the two calls UpdateGame.
        if (!InputRecorder.fixed_update)
            UpdateGame();
    }

    protected virtual void OnApplicationQuit()
    {
        revertMaterials();
    }

    void revertMaterials()
    {
        // Nothing was ever swapped, so there is nothing to restore.
        if (_originalShaders == null)
            return;

        int result = 0;
        foreach (KeyValuePair<Material, Shader> entry in _originalShaders)
        {
            // Materials destroyed since being recorded compare equal to null in Unity and are
            // skipped.
            if (entry.Key == null)
                continue;

            entry.Key.shader = entry.Value;
            result++;
        }

        // Emptied so the next swap records fresh originals.
        _originalShaders.Clear();

        if (Debug.isDebugBuild)
            Debug.Log(result + " shaders reverted to original state.");
    }


    protected virtual void FixedUpdate()
    {
        if (InputRecorder.fixed_update)
            UpdateGame();
    }

    void HandleInput()
    {
        // GUI layers get input first; HandleInGameButtons runs before CheckClicked so a tap taken
        // by a 3D button and removed from Gestures does not also move the character.
        gui3Manager.HandleInput();

        HandleInGameButtons();

        if (CheckClicked() && ActiveSellerio != null)
        {
            if (doubleClick)
                ActiveSellerio.DoubleClicked(clickPosition);
            else
                ActiveSellerio.Clicked(clickPosition);
        }

        var left = Controls.LeftHold();
        var right = Controls.RightHold();

        // Once a hold starts, gamepad mode stays on until both directions are released.
        if (HoldGamepadMovement)
        {
            GamePadUsed = true;

            if (!left && !right)
                HoldGamepadMovement = false;
        }

        // Directional input moves the character only when nothing has captured input and it is not
        // in a run jump or step-back state.
        if (!HoldGamepadMovement && ActiveSellerio != null && GetCapturedInput() == null && !ActiveSellerio.RunJump && !(ActiveSellerio.CurrentState is SellerioStepBack))
        {
            if (left || right)
            {
                GamePadUsed = true;

                if (ActiveSellerio != null)
                    ActiveSellerio.Clicked(ActiveSellerio.CachedTransform.position.SetZ(0) + new Vector3(right ? 0.2f : -0.2f, 0));
            }
        }


        //camera controlled

        if (Application.loadedLevel >= FirstLevelIndex && ActiveCamera != null && Gestures.GestureAvailable)
        {
            // Any gesture support on a level scene switches the game out of gamepad mode.
            GamePadUsed = false;
            Gesture? gesture = Gestures.GetGesture(GestureType.PinchStart, GestureType.Pinch);
            if (gesture != null)
            {
                if (gesture.Value.Type == GestureType.PinchStart)
                {
                    // Pinch zoom is relative to the zoom at pinch start. With a start of 1.5 and
                    // Delta.x of 1.6 the result 2.4 is clamped to 2.
                    pinchStartZoom = ActiveCamera.Zoom;
                }
                else if (gesture.Value.Type == GestureType.Pinch)
                {
                    ActiveCamera.Zoom = Mathf.Clamp(pinchStartZoom * gesture.Value.Delta.x, 1, 2);
                }
            }

        }

    }

    /// <summary>
    /// inputCaptured is used as a stack: the latest capture wins. With [A, HoverBoard] the default
    /// call returns A, and alsoAction true returns the HoverBoard.
    /// </summary>
    public GameBaseBehaviour GetCapturedInput(bool alsoAction = false)
    {
        if (inputCaptured.Count == 0)
            return null;

        for (int i = inputCaptured.Count - 1; i >= 0; i--)
        {
            GameBaseBehaviour b = inputCaptured[i];
            if (!alsoAction && b is HoverBoard)
                continue;

            return b;
        }

        return null;
    }

    void HandleInGameButtons()
    {
        if (!Gestures.GestureAvailable)
            return;

        List<Gesture> gestures = Gestures.GetGestures(GestureType.Tap);
        for (int i = 0; i < gestures.Count; i++)
        {
            Gesture gesture = gestures[i];
            Vector3 position = gesture.Position.FlipY().Vec3XY(1f);
            RaycastHit hit;
            Ray ray = GameManager.Instance.MainCamera.ScreenPointToRay(position);
            // Only colliders on layer 8 with a rigidbody holding a Gui3Object count as in-game
            // buttons.
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << 8) && hit.rigidbody != null)
            {
                Gui3Object guiObject = hit.rigidbody.GetComponent<Gui3Object>();
                if (guiObject != null)
                {
                    guiObject.HandleInput(gesture);
                    Gestures.RemoveGesture(gesture);
                }
            }
        }
    }

    private bool CheckClicked()
    {
        if (!Gestures.GestureAvailable)
            return false;

        Gesture? gesture = Gestures.GetGesture(GestureType.Tap, GestureType.DoubleTap);
        if (gesture == null)
            return false;

        GamePadUsed = false;
        // The tap's screen position goes through FlipY and Vec3XY, then the camera ray is
        // intersected with the z = 0 plane.
        Vector3 position = gesture.Value.Position.FlipY().Vec3XY(1f);
        float enter;
        Ray ray = GameManager.Instance.MainCamera.ScreenPointToRay(position);
        // A ray that misses the plane, for example one parallel to it, yields no click.
        if (xyPlane.Raycast(ray, out enter))
        {
            clickPosition = ray.GetPoint(enter);
            doubleClick = (gesture.Value.Type == GestureType.DoubleTap);
            return true;
        }

        return false;
    }

    private GameObject GetClickedObject(LayerMask mask)
    {
        // An empty mask or no left-button press this frame returns null without raycasting.
        if (mask == 0 || !Input.GetMouseButtonDown(0))
            return null;

        RaycastHit hit;
        Ray ray = GameManager.Instance.MainCamera.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hit) && IsInLayerMask(hit.collider.gameObject, mask))
            return hit.collider.transform.parent.gameObject;

        return null;
    }

    public void Triggered(GameBaseBehaviour obj)
    {
        if (ActiveCamera != null && LookOnTrigger)
        {
            // Points the camera at the triggered object with a time argument of 4 and a distance
            // of 8; LookOnTrigger turns this off.
            ActiveCamera.SetTempTarget(obj.gameObject, 4);
            ActiveCamera.SetTempDistance(8f);
        }
    }

    public void FocusCamera(GameBaseBehaviour obj, float time = float.MaxValue, float distance = 8f, Vector3? offset = null)
    {
        FocusCamera(obj.gameObject, time, distance, offset);
    }

    /// <summary>
    /// The default time of float.MaxValue keeps the focus until UnfocusCamera is called; the
    /// temporary rotation is reset to 0, 0 and an IFocusable on the target is told that focus
    /// begins.
    /// </summary>
    public void FocusCamera(GameObject obj, float time = float.MaxValue, float distance = 8f, Vector3? offset = null)
    {
        if (ActiveCamera != null)
        {
            if (offset.HasValue)
                ActiveCamera.SetTempTarget(obj, offset.Value, time);
            else
                ActiveCamera.SetTempTarget(obj, time);

            ActiveCamera.SetTempDistance(distance);
            ActiveCamera.SetTempRotation(0, 0);

            IFocusable ifocus = obj.GetInterfaceComponent<IFocusable>();
            if (ifocus != null)
                ifocus.FocusBegins();
        }
    }

    public void UnfocusCamera()
    {
        if (ActiveCamera != null && ActiveCamera.TempTarget != null)
        {
            IFocusable ifocus = ActiveCamera.TempTarget.GetInterfaceComponent<IFocusable>();
            if (ifocus != null)
                ifocus.FocusEnds();

            // Clearing the temporary target returns the camera to its normal target.
            ActiveCamera.SetTempTarget(null, 0);
        }
    }

    public void UnfocusCamera(GameObject obj)
    {
        if (ActiveCamera == null)
            return;

        // Releases focus only if obj is the current temporary target, so one object cannot end
        // another's focus.
        if (ActiveCamera.TempTarget == obj)
        {
            UnfocusCamera();
        }
    }

    private Gui3Manager gui3Manager;

    private List<IPausableEnemy> pausableEnemies;
    private List<GameBaseBehaviour> inputCaptured;

    private bool sellerioKilled;
    public void SellerioKilled(SellerioKilledEvent evt)
    {
        // Reacts once per level attempt; InitializeLevel clears the flag.
        if (sellerioKilled)
            return;

        sellerioKilled = true;

        Dictionary<string, object> payload = new Dictionary<string, object>();
        payload.Add("Level", "" + (CurrentLevelIndex + 1));
        payload.Add("Killed by", evt.Sender.ToString());
        EventManager.FireEvent(new EventSendAnalyticsEvent(this, ServicesManager.AnalyticsEvent.Sellerio_Killed, payload));

        // Death continues straight to restart or checkpoint load.
        LoadSavepoint();
    }

    private void LoadSavepoint()
    {
        bool countdownsStopped = false;
        Countdown[] countdowns = FindObjectsOfType<Countdown>();
        for (int i = 0; i < countdowns.Length; i++)
            countdownsStopped |= countdowns[i].IsEnabled && countdowns[i].RemainingTime < TimeSpan.Zero;

        // Restarts the level when no checkpoint exists, or in Countdown mode when a countdown has
        // expired; otherwise reloads the checkpoint. A timer at -1 s in Countdown mode forces a
        // restart even with a save.
        if (!LevelSerializer.SaveGameExists || (GameState.GameMode == (int)GameMode.Countdown && countdownsStopped))
            RestartCurrentLevel();
        else
            LoadSavedGame();
    }

    public void AfterAd(ShowResult result)
    {
        // Whatever the ad result, play continues through LoadSavepoint.
        LoadSavepoint();
    }

    public void SaveGame()
    {
        // The fixed name, together with MaxGames = 1 set in Start, gives one checkpoint per
        // player.
        LevelSerializer.SaveGame(SaveGameName);
        GameState.SaveData();
    }

    public void PauseGame()
    {
        // Freezes physics and the level timer, since UpdateGame adds deltaTime, which is 0 at this
        // scale.
        Time.timeScale = 0f;
    }

    public void UnpauseGame()
    {
        Time.timeScale = 1f;
    }

    public void RegisterPausableEnemy(IPausableEnemy enemy)
    {
        // Registrations are cleared whenever a level or checkpoint starts loading.
        pausableEnemies.Add(enemy);
    }

    public void UnregisterPausableEnemy(IPausableEnemy enemy)
    {
        pausableEnemies.Remove(enemy);
    }

    public void PauseEnemies()
    {
        for (int i = 0; i < pausableEnemies.Count; i++)
        {
            pausableEnemies[i].Pause();
        }
    }

    public void UnpauseEnemies()
    {
        for (int i = 0; i < pausableEnemies.Count; i++)
        {
            pausableEnemies[i].Unpause();
        }
    }

    void CollectibleCollected(CollectibleCollectedEvent data)
    {
        // Recorded in the level state that InitializeLevel checks to remove collected items after
        // a restore.
        CurrentLevelState.Instance.SetCollected(data.Collected.CollectibleId);

        //we also want to save the game right away if the number of best collected collectibles for the level has increased
        if (GameState.UpdateLevelOverallCollectibles(CurrentLevelIndex, CurrentLevelState.Instance.CollectedCount))
            GameState.SaveData();
    }

    public void CaptureInput(GameBaseBehaviour obj)
    {
        inputCaptured.Add(obj);
    }

    public void ReleaseInput()
    {
        // Pops the latest capture regardless of which object calls; callers are expected to
        // release in reverse order of capture.
        if (inputCaptured.Count > 0)
            inputCaptured.RemoveAt(inputCaptured.Count - 1);
    }

    public bool IsGamepadConnected()
    {
        // Any joystick-profile Unity device counts as a gamepad, whether or not it is the active
        // device.
        for (int i = 0; i < InputManager.Devices.Count; i++)
        {
            if (InputManager.Devices[i] == InputDevice.Null)
                continue;

            var unity = InputManager.Devices[i] as UnityInputDevice;
            if (unity == null)
                continue;

            if (unity.Profile == null || !unity.Profile.IsJoystick)
                continue;

            return true;
        }

        return false;
    }

    GamepadProfile gamepadControls;
    RemoteProfile remoteControls;

    private bool gamepadConnected;
    public bool GamepadConnected
    {
        get { return gamepadConnected; }
        set
        {
            gamepadConnected = value;
            // Every assignment fires UpdateGuiVisibilityEvent, even if the value is unchanged, so
            // listeners re-evaluate GUI visibility from these flags.
            EventManager.FireEvent<UpdateGuiVisibilityEvent>(null);
        }
    }

    private bool cinematicsDisplayed;
    public bool CinematicsDisplayed
    {
        get { return cinematicsDisplayed; }
        set
        {
            cinematicsDisplayed = value;
            EventManager.FireEvent<UpdateGuiVisibilityEvent>(null);
        }
    }

    private bool menuDisplayed;
    public bool MenuDisplayed
    {
        get { return menuDisplayed; }
        set
        {
            menuDisplayed = value;
            EventManager.FireEvent<UpdateGuiVisibilityEvent>(null);
        }
    }

    private bool levelFinishedDisplayed;
    public bool LevelFinishedDisplayed
    {
        get { return levelFinishedDisplayed; }
        set
        {
            levelFinishedDisplayed = value;
            EventManager.FireEvent<UpdateGuiVisibilityEvent>(null);
        }
    }
    bool allowGui = true;

    public bool AllowGUI
    {
        get
        {
            return allowGui;
        }

        set
        {
            allowGui = value;
            EventManager.FireEvent<UpdateGuiVisibilityEvent>(null);
        }
    }

    /// <summary>
    /// Points to either the gamepad or the remote profile, chosen in ActiveDeviceChanged;
    /// HandleInput reads left and right holds from it.
    /// </summary>
    public InputProfile Controls { get; private set; }
    Stopwatch levelLoadSw;
}
