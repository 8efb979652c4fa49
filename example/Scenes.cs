// The game's scenes, built in code from its own components (art is blank: empty objects, no meshes or textures):
// 0 the splash, 1 the main menu, 2.. one small room per level of the level pack.
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts.Game;
using Assets.Scripts.GUI;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each scene in code, and Register passes the builders to Host by number and name.
/// </summary>
static class Scenes
{
    // The level's things that `look` shows on the screen.
    public static readonly string[] Things = { "Sellerio", "Lever", "Wobling", "BlastDoor", "Exit", "MenuButton" };

    public static void Register()
    {
        Host.RegisterScene(0, "Splash", Splash);
        Host.RegisterScene(1, "MainMenu", MainMenu);
        // Scene 2 + i is Ep1-Lvl0(i+1): i = 0 gives scene 2 named Ep1-Lvl01, and i = 7 gives scene
        // 9 named Ep1-Lvl08. All eight use the same Level builder, matching the eight thumbnails,
        // loading screens and level buttons built in MainMenu.
        for (int i = 0; i < 8; i++)
            Host.RegisterScene(2 + i, "Ep1-Lvl0" + (i + 1), Level);
    }

    /// <summary>
    /// Two splash screens, logo first: the logo's timeOut is 2, and the loading screen's
    /// levelToLoad is 1, the main menu's scene number.
    /// </summary>
    static void Splash()
    {
        var manager = new GameObject("Splash").AddComponent<SplashScreenManager>();
        var logo = Child<TimedSplashScreen>(manager, "Logo");
        // Each splash screen gets its own Panel canvas child through its private field.
        Set(logo, "splashPanel", Child<Canvas>(logo, "Panel"));
        Set(logo, "timeOut", 2f);
        var loading = Child<LoadingSplashScreen>(manager, "Loading");
        Set(loading, "splashPanel", Child<Canvas>(loading, "Panel"));
        Set(loading, "messageBox", Child<Text>(loading, "Message"));
        Set(loading, "levelToLoad", 1);
        manager.SplashScreens = new List<SplashScreenBase> { logo, loading };
    }

    static void MainMenu()
    {
        // The managers live on one object that stays loaded from here on (PersistentObject).
        var managers = new GameObject("Managers").AddComponent<PersistentObject>();
        Child<GameManager>(managers, "GameManager");
        // Eight empty thumbnail slots, one for each level scene registered above.
        Child<LevelPackEpisode1>(managers, "LevelPack").Thumbnails = new Material[8];
        Child<ServicesManager>(managers, "ServicesManager");
        Child<GooglePlayServicesManager>(managers, "GooglePlayServicesManager");
        Child<Gestures>(managers, "Gestures");
        // Built outside Managers, and Level builds its own, so each scene has its own pair.
        new GameObject("GameConfig").AddComponent<GameConfig>();
        new GameObject("CurrentLevelState").AddComponent<CurrentLevelState>();
        // This scene's music is a single playlist named MenuTheme.
        Music("MenuTheme");

        var menu = new GameObject("MainMenu").AddComponent<MainMenuV2>();
        // The menu's camera sits at the world origin.
        menu.MainCamera = MainCamera(Vector3.zero);
        menu.Buttons = new Button[4];
        UnityEngine.Events.UnityAction[] clicks = { menu.NewContinueClick, menu.SwitchCameraToLevelSelection, menu.SwitchCameraToExtras, menu.SwitchCameraToOptions };
        // Button i gets clicks[i]: Button0 runs NewContinueClick, Button1 opens level selection,
        // Button2 the extras and Button3 the options.
        for (int i = 0; i < 4; i++)
        {
            menu.Buttons[i] = Child<Button>(menu, "Button" + i);
            // While this Text is empty, Program's Label falls back to the names Button0 to
            // Button3.
            Child<Text>(menu.Buttons[i], "Text");
            menu.Buttons[i].onClick.AddListener(clicks[i]);
        }
        // Screen returns each screen inactive, with its unset widget fields already filled by
        // blank children.
        menu.LevelSelectionScreen = Screen<MainMenuV2LevelSelection>(menu);
        menu.OptionsScreen = Screen<MainMenuV2Options>(menu);
        menu.ExtrasScreen = Screen<MainMenuV2Extras>(menu);
        menu.AchievementsScreen = Screen<MainMenuV2Achievements>(menu);
        var modes = menu.ModeSelectionScreen = Screen<MainMenuV2ModeSelection>(menu);
        modes.MainMenu = menu;
        UnityEngine.Events.UnityAction[] starts = { modes.StartNormal, modes.StartTimeTrial, modes.StartHardcore };
        Text[] labels = { modes.NormalModeText, modes.TimeTrialModeText, modes.HardcoreModeText };
        GameObject[] parents = { modes.NormalModeParent, modes.TimeTrialModeParent, modes.HardcoreModeParent };
        // Each mode's label moves under its parent, and the parent gets a Button that starts the
        // mode (0 normal, 1 time trial, 2 hardcore). Because the label is now the button's child
        // Text, Label reads the mode's text.
        for (int i = 0; i < 3; i++)
        {
            labels[i].transform.SetParent(parents[i].transform);
            parents[i].AddComponent<Button>().onClick.AddListener(starts[i]);
        }
        // Runs after the screens are set, so only the menu's own fields that are still null get
        // blank children. Arrays such as Buttons are never filled.
        Fill(menu);

        var levels = menu.LevelSelectionScreen;
        levels.MainMenu = menu;
        levels.LoadingScreens = new Sprite[8];
        levels.LevelButtons = new Button[8];
        for (int i = 0; i < 8; i++)
        {
            // Copies the loop variable because a for loop shares one variable across iterations.
            // Without the copy, every listener would see its final value 8; with it, the third
            // button calls SetLevelDetails(2).
            int level = i;
            // The button shares an object with an Image and has no Text, so Label uses the names
            // Level1 to Level8.
            levels.LevelButtons[i] = Child<Image>(levels, "Level" + (i + 1)).gameObject.AddComponent<Button>();
            levels.LevelButtons[i].onClick.AddListener(() => levels.SetLevelDetails(level));
        }
        // The level's details sit in RegularContent; a locked level shows the buy dialog with its unlock button instead.
        foreach (Component widget in new Component[] { levels.ParTime, levels.ParTimeValue, levels.BestTime, levels.BestTimeValue, levels.Bonuses, levels.BonusesValue, levels.BestScore, levels.BestScoreValue, levels.Description, levels.ReplayButton, levels.ReplayButtonText })
            widget.transform.SetParent(levels.RegularContent.transform);
        // These widgets exist only because Screen already ran Fill on the level screen; otherwise
        // the fields above would be null.
        levels.UnlockDesc.transform.SetParent(levels.BuyContentDialog.transform);
        // A separate UnlockButton inside the buy dialog holds UnlockBtn and runs PurchaseContent
        // when clicked.
        var unlock = Child<Button>(levels.BuyContentDialog.transform, "UnlockButton");
        levels.UnlockBtn.transform.SetParent(unlock.transform);
        unlock.onClick.AddListener(levels.PurchaseContent);
        // Replay leads to the mode selection screen, and Back returns to the main selection.
        levels.ReplayButton.onClick.AddListener(levels.SelectMode);
        levels.BackButton.onClick.AddListener(menu.SwitchCameraToMainSelection);
        // Both volume sliders get a maximum of 100 through one chained assignment.
        menu.OptionsScreen.SoundSlider.maxValue = menu.OptionsScreen.MusicSlider.maxValue = 100f;
    }

    // Each level: a floor; Sellerio on the left; a wobling to rescue at the back; a lever that opens the blast door;
    // the exit behind the door.
    static void Level()
    {
        // Only helpers for this scene are built here; the managers come from the object MainMenu
        // keeps loaded.
        new GameObject("GameConfig").AddComponent<GameConfig>();
        new GameObject("CurrentLevelState").AddComponent<CurrentLevelState>();
        new GameObject("PathFinder").AddComponent<NewPathFinder>();
        // Two playlists: LevelTheme at index 0, which plays at the start, and Alarm at index 1.
        Music("LevelTheme", "Alarm");
        // The camera is 2 up and 10 back, facing the room at z 0. The in-game menu is hung from
        // it.
        InGameMenu(MainCamera(new Vector3(0f, 2f, -10f)).transform);
        // A top-level box 24 by 1 by 8 centred at x 8, y -0.5: its top is at y 0, and it spans x
        // -4 to 20.
        Box(null, "Floor", new Vector3(8f, -0.5f, 0f), new Vector3(24f, 1f, 8f), false);

        var sellerio = Thing<Sellerio>("Sellerio", new Vector3(0f, 0f, 0f));
        sellerio.gameObject.AddComponent<CharacterRotation>();
        sellerio.gameObject.AddComponent<MovedByBelt>();
        // With gravity off and rotation frozen, the body neither falls nor tips over.
        var body = sellerio.gameObject.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.constraints = RigidbodyConstraints.FreezeRotation;
        // Centred 0.55 up with height 1.1, the capsule runs from y 0 to 1.1, standing on the
        // floor's top.
        sellerio.mainCollider = Child<CapsuleCollider>(sellerio, "Collider", new Vector3(0f, 0.55f, 0f));
        sellerio.mainCollider.radius = 0.25f;
        sellerio.mainCollider.height = 1.1f;
        var model = Child<Animator>(sellerio, "Model");
        model.gameObject.AddComponent<SellerioEventsReceiver>();
        var sensor = sellerio.gameObject.AddComponent<ActionSensor>();
        // A 1 m trigger cube centred 0.5 up, covering y 0 to 1 around Sellerio's position.
        sensor.Trigger = Child<TriggerHelper>(sellerio, "ActionSensor", new Vector3(0f, 0.5f, 0f));
        Box(sensor.Trigger, null, Vector3.zero, new Vector3(1f, 1f, 1f), true);

        // The door at x 8 lies between the lever at x 4 and the exit at x 12.
        var door = Thing<BlastDoor>("BlastDoor", new Vector3(8f, 0f, 0f));
        door.gameObject.AddComponent<DynamicPathFinderObject>();
        // A box 3 high centred 1.5 up fills the door from the floor to y 3, and it is 0.4 thick
        // along x.
        Box(door, "Door", Vector3.zero, new Vector3(0.4f, 3f, 1.4f), false).center = new Vector3(0f, 1.5f, 0f);

        var lever = Thing<Lever>("Lever", new Vector3(4f, 0f, 0.5f));
        // The lever reaches the door only through ManualTrigger's target list.
        lever.gameObject.AddComponent<ManualTrigger>().Targets = new Triggerable[] { door };
        lever.LeverAudio = lever.gameObject.AddComponent<AudioSource>();
        // Child<Transform> returns the new object's own Transform, so Lever_0 is an empty child
        // 0.3 up.
        Child<Transform>(lever, "Lever_0", new Vector3(0f, 0.3f, 0f));
        Child<ActiveObject>(lever, "Light");
        // The tap target sits 0.5 up and 0.5 toward the camera, which is at negative z.
        Gui3<GUIButtonObject>(lever, "Button", new Vector3(0f, 0.5f, -0.5f), Vector3.one);

        // The wobling starts at x 2, z 2.2, and its single waypoint is 1.3 further back at z 3.5.
        var wobling = Thing<WoblingBonus>("Wobling", new Vector3(2f, 0f, 2.2f));
        wobling.gameObject.AddComponent<CharacterMovement>();
        wobling.gameObject.AddComponent<Rigidbody>().useGravity = false;
        Box(wobling, "Collider", new Vector3(0f, 0.3f, 0f), new Vector3(0.3f, 0.6f, 0.3f), false);
        wobling.gameObject.AddComponent<CharacterRotation>();
        wobling.WoblingBonusAudio = wobling.gameObject.AddComponent<AudioSource>();
        Set(wobling.gameObject.AddComponent<ScriptedMovement>(), "Waypoints", new[] { new Vector3(2f, 0f, 3.5f) });
        // collectibleId is private, so it is set by name through Set.
        Set(wobling.gameObject.AddComponent<Collectible>(), "collectibleId", "Wobling");
        Child<ActiveObject>(wobling, "Light");
        Gui3<GUIButtonObject>(wobling, "Button", new Vector3(0f, 0.5f, -0.5f), Vector3.one);

        // The exit's trigger, 1 by 2 by 2 and centred 1 up, reaches from the floor to y 2.
        var exit = Thing<SellerioExit>("Exit", new Vector3(12f, 0f, 0f));
        exit.TriggerCollider = Child<TriggerHelper>(exit, "Trigger", new Vector3(0f, 1f, 0f));
        Box(exit.TriggerCollider, null, Vector3.zero, new Vector3(1f, 2f, 2f), true);
    }

    // The tap box of a menu's 3D text.
    static readonly Vector3 MenuItem = new Vector3(1.8f, 0.6f, 0.2f);

    // The menu button and the in-game menu: 3D texts on the GUI3 layer, held by the camera 5 m in front of it, one
    // column of items per group (the menu shows one group at a time), the volume buttons beside the options' labels.
    static void InGameMenu(Transform camera)
    {
        // MenuButton sits 5 in front of the camera, 4.2 left and 2.5 up, toward the view's
        // top-left.
        var invoke = Gui3<GUIButtonInvokeMenu>(camera, "MenuButton", new Vector3(-4.2f, 2.5f, 5f), MenuItem);
        invoke.AudioClick = invoke.gameObject.AddComponent<AudioSource>();
        // VisibleParts holds the MeshRenderer that Gui3 added to this object.
        invoke.VisibleParts = new[] { invoke.GetComponent<MeshRenderer>() };

        // The menu hangs 5 in front of the camera, like the menu button.
        var menu = Child<MenuInGame>(camera, "MenuInGame", new Vector3(0f, 0f, 5f));
        menu.Glow = menu.gameObject.AddComponent<GlowEffect>();
        menu.SelectionMark = Child<Transform>(menu, "SelectionMark").gameObject;
        string[][] groups =
        {
            new[] { "TextsGameOver", "ResumeGame", "ReloadLastSavepoint", "RestartLevel", "ShowLeaderboards", "Options", "ExitToMenu" },
            new[] { "TextsDemoOver", "PurchaseButton", "ExitToMenu" },
            new[] { "TextsAds", "WatchAd", "RemoveAds", "UnlockAndRemove", "ExitToMenu" },
            new[] { "TextsOptions", "SfxLevel", "MusicLevel", "Back" },
        };
        // group[0] names the container and the rest are its items, as direct children of the menu.
        foreach (var group in groups)
        {
            var texts = Child<Transform>(menu, group[0]);
            // Item i goes at y 2.2 - 0.7 i: item 1 at 1.5, item 2 at 0.8, and ExitToMenu, item 6
            // of the first group, at -2.0.
            for (int i = 1; i < group.Length; i++)
                Gui3<GUIButtonMenuItem>(texts, group[i], new Vector3(0f, 2.2f - 0.7f * i, 0f), MenuItem);
        }
        // The level-name header at y 2.4 sits above every group's first item.
        Child<TextMesh>(Child<Transform>(menu, "TextsHeaderFooter"), "HeaderLevelName", new Vector3(0f, 2.4f, 0f));
        // Find works because the loop above made TextsAds a direct child of the menu.
        Child<TextMesh>(menu.transform.Find("TextsAds"), "WatchAdCountdown", new Vector3(2.4f, 1.5f, 0f));
        // The sound script goes on the options container, so the volume buttons become that
        // container's children.
        var sound = menu.transform.Find("TextsOptions").gameObject.AddComponent<MainMenuSoundSettings>();
        // The down and up buttons sit at x -2.4 and 2.4 on the rows of SfxLevel (y 1.5) and
        // MusicLevel (y 0.8), with the values further right at 3.8.
        sound.SoundsDown = Gui3<GUIButtonLongPress>(sound, "SfxDown", new Vector3(-2.4f, 1.5f, 0f), MenuItem);
        sound.SoundsUp = Gui3<GUIButtonLongPress>(sound, "SfxUp", new Vector3(2.4f, 1.5f, 0f), MenuItem);
        sound.MusicDown = Gui3<GUIButtonLongPress>(sound, "MusicDown", new Vector3(-2.4f, 0.8f, 0f), MenuItem);
        sound.MusicUp = Gui3<GUIButtonLongPress>(sound, "MusicUp", new Vector3(2.4f, 0.8f, 0f), MenuItem);
        Child<TextMesh>(sound, "SfxValue", new Vector3(3.8f, 1.5f, 0f));
        Child<TextMesh>(sound, "MusicValue", new Vector3(3.8f, 0.8f, 0f));
    }

    // A tap target (of a lever, a wobling, a menu's 3D text): a GUI3 script on a kinematic body with a trigger box on the
    // GUI3 layer.
    static T Gui3<T>(Component parent, string name, Vector3 localPosition, Vector3 size) where T : Gui3Object
    {
        var item = Child<T>(parent, name, localPosition);
        // Layer 8 is the one Program names GUI3.
        item.gameObject.layer = 8;
        item.gameObject.AddComponent<MeshRenderer>();
        // Nothing here adds the Rigidbody, so it must already be on the object once the script is
        // added. Making it kinematic keeps physics from moving the target.
        item.GetComponent<Rigidbody>().isKinematic = true;
        // The trigger box gives the tap target its size, for example MenuItem's 1.8 by 0.6.
        Box(item, null, Vector3.zero, size, true);
        return item;
    }

    // The scene's own music (it stays with the scene): one playlist per name (0 plays at the start, 1 on an alarm),
    // each a blank song of 100 s on its own AudioSource.
    static void Music(params string[] playlists)
    {
        var music = new GameObject("Music").AddComponent<MusicManager>();
        var list = new List<MusicPlaylist>();
        foreach (var name in playlists)
        {
            var song = new MusicSong();
            var source = Child<AudioSource>(music, name);
            // 100000 samples at 1000 per second on one channel make 100 s, not streamed.
            source.clip = AudioClip.Create(name, 100000, 1, 1000, false);
            // The song's source and the playlist's songs are private, so Set reaches them by name.
            Set(song, "source", source);
            var playlist = new MusicPlaylist();
            Set(playlist, "songs", new List<MusicSong> { song });
            list.Add(playlist);
        }
        Set(music, "playlists", list);
    }

    static SpringCamera MainCamera(Vector3 position)
    {
        // The MainCamera tag lets Camera.main find it, which Program's screen positions rely on.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = position;
        camera.AddComponent<Camera>();
        return camera.AddComponent<SpringCamera>();
    }

    // A menu screen, hidden until the menu shows it.
    static T Screen<T>(Component menu) where T : MonoBehaviour
    {
        var screen = new GameObject(typeof(T).Name);
        screen.transform.SetParent(menu.transform);
        // Deactivated before the script is added, so Unity holds back the script's Awake until the
        // menu activates the screen.
        screen.SetActive(false);
        var script = screen.AddComponent<T>();
        Fill(script);
        return script;
    }

    // Blank art: each widget a script points at (and the scene left unset) is an empty child named after the field.
    static void Fill(Component script)
    {
        // Only public fields still null, of type GameObject, Canvas, or a non-array UnityEngine.UI
        // type. Because && binds tighter than ||, the array check applies only to the UI case.
        foreach (var f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            if (f.GetValue(script) == null && (f.FieldType == typeof(GameObject) || f.FieldType == typeof(Canvas) || f.FieldType.Namespace == "UnityEngine.UI" && !f.FieldType.IsArray))
            {
                // A Text field named Title gets a child Title with a Text added; a GameObject
                // field gets the bare child.
                var g = new GameObject(f.Name);
                g.transform.SetParent(script.transform);
                f.SetValue(script, f.FieldType == typeof(GameObject) ? g : g.AddComponent(f.FieldType));
            }
    }

    static T Thing<T>(string name, Vector3 position) where T : Component
    {
        var g = new GameObject(name);
        g.transform.position = position;
        return g.AddComponent<T>();
    }

    static T Child<T>(Component parent, string name, Vector3 localPosition = default(Vector3)) where T : Component
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent.transform);
        g.transform.localPosition = localPosition;
        // Reuses a component the new object already has, such as its Transform, which cannot be
        // added a second time.
        var c = g.GetComponent<T>();
        return c != null ? c : g.AddComponent<T>();
    }

    static BoxCollider Box(Component parent, string name, Vector3 localPosition, Vector3 size, bool trigger)
    {
        // With no name, the box goes on the parent itself; with no parent, it goes on a new
        // top-level object at that position; otherwise on a new named child.
        var box = name == null ? parent.gameObject.AddComponent<BoxCollider>() : parent == null ? Thing<BoxCollider>(name, localPosition) : Child<BoxCollider>(parent, name, localPosition);
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    // A value the scene gives a script's private [SerializeField] field.
    static void Set(object script, string field, object value)
    {
        // Walks up the base classes because a private field declared in a base is not found
        // through the derived type. DeclaredOnly checks each class only for its own fields.
        for (var t = script.GetType(); t != null; t = t.BaseType)
            if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
            {
                f.SetValue(script, value);
                return;
            }
        // A misspelt field name stops the scene build instead of leaving the field silently unset.
        throw new MissingFieldException(script.GetType().Name, field);
    }
}
