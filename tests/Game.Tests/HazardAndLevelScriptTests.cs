/*
 * Scene tests that build small levels by hand, advance time with Host.Run or Host.Step, and check
 * how the game reacts. Level registers a builder for a scene number and loads it. It then records
 * the sender of every SellerioKilledEvent in kills and runs 0.1 s before the test acts. Thing
 * places a named object with one component, and Coil, Vent, Generator, Display and Room assemble
 * setups that recur. Fields such as sellerio, director and the displays are filled by a builder
 * when its scene loads, and are read by the test after Level returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Assets.Scripts.Events;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Dialogues;
using Assets.Scripts.Game.Ep1L01;
using Assets.Scripts.Game.Gui3;
using Assets.Scripts.Game.SteamVent;
using Assets.Scripts.Managers;
using Assets.Scripts.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // Hazards, transport, dialogues, level scripts, collectibles, levels from data and debug tools.
    public class HazardAndLevelScriptTests : SceneTest
    {
        /// <summary>
        /// Assigned inside Level's builder, so it always refers to the Sellerio of the most
        /// recently loaded scene.
        /// </summary>
        Sellerio sellerio;
        /// <summary>
        /// Tests expect this list to stay empty until the moment of the kill, and then to hold
        /// exactly one sender, the expected killer.
        /// </summary>
        readonly List<object> kills = new List<object>();

        // A level scene (2 = level 1) with the managers, a floor, a camera and Sellerio at `at`; `build` adds the rest.
        void Level(Vector3 at, Action build, int scene = 2)
        {
            // The lambda runs when the scene loads, so every load rebuilds these objects from
            // scratch. The replay test loads twice and relies on this.
            Host.RegisterScene(scene, "Level", () =>
            {
                var managers = new GameObject("Managers");
                Child<GameManager>(managers, "GameManager");
                Child<MusicManager>(managers, "MusicManager");
                Child<LevelPackEpisode1>(managers, "LevelPack").Thumbnails = new Material[8];
                Child<Gestures>(managers, "Gestures");
                new GameObject("GameConfig").AddComponent<GameConfig>();
                new GameObject("CurrentLevelState").AddComponent<CurrentLevelState>();
                // The MainCamera tag lets Camera.main find this object; the tap tests turn world
                // points into screen points through it.
                var camera = new GameObject("Main Camera") { tag = "MainCamera" };
                camera.transform.position = new Vector3(0f, 2f, -10f);
                camera.AddComponent<Camera>();
                camera.AddComponent<SpringCamera>();
                // The floor is 40 by 8 wide and centred at y = -0.5, so with a height of 1 its top
                // is at y = 0, where the tests place Sellerio.
                var floor = new GameObject("Floor").AddComponent<BoxCollider>();
                floor.transform.position = new Vector3(0f, -0.5f, 0f);
                floor.size = new Vector3(40f, 1f, 8f);

                var s = new GameObject("Sellerio");
                s.transform.position = at;
                s.AddComponent<CharacterMovement>();
                s.AddComponent<CharacterRotation>();
                s.AddComponent<MovedByBelt>();
                var body = s.AddComponent<Rigidbody>();
                // With gravity off and rotation frozen, Sellerio keeps the height and pose the
                // tests set when they move him by hand.
                body.useGravity = false;
                body.constraints = RigidbodyConstraints.FreezeRotation;
                var model = Child<Animator>(s, "Model");
                model.gameObject.AddComponent<SellerioEventsReceiver>();
                Child<ParticleSystem>(s, "BlowParticles");
                var ragdoll = s.AddComponent<RagdollSwitcher>();
                Set(ragdoll, "Model", model.gameObject);
                Set(ragdoll, "DisableOnSwitch", new GameObject[0]);
                sellerio = s.AddComponent<Sellerio>();
                sellerio.mainCollider = Child<CapsuleCollider>(s, "Collider", new Vector3(0f, 0.55f, 0f));
                sellerio.mainCollider.radius = 0.25f;
                sellerio.mainCollider.height = 1.1f;
                var sensor = s.AddComponent<ActionSensor>();
                sensor.Trigger = Child<TriggerHelper>(s, "ActionSensor", new Vector3(0f, 0.5f, 0f));
                Box(sensor.Trigger.gameObject, Vector3.zero, Vector3.one, true);
                // build runs after Sellerio and the managers exist, so what it adds can find them,
                // for example the Main Camera.
                build();
            });
            Host.LoadScene(scene);
            // The handler is registered right after the load and before any run, so no kill during
            // the runs is missed.
            EventManager.Register<SellerioKilledEvent>(e => kills.Add(e.Sender));
            // The 0.1 s lets the new scene start up; the timings in the tests below count this
            // time in.
            Host.Run(0.1f);
        }

        [Fact]
        public void PoweredTeslaCoilKillsSellerioUnpoweredDoesNot()
        {
            TeslaCoil coil = null;
            PowerGenerator generator = null;
            // The generator starts off and powers only the coil. Once the coil's single 100 s
            // interval begins, its sparks stay on for the whole test.
            Level(Vector3.zero, () => generator = Generator(false, (coil = Coil(new[] { 100f })).gameObject));
            Host.Run(6f);
            Assert.Empty(kills);

            // Powering up makes the coil capture Sellerio within 3 s without killing him. The kill
            // follows within 1.5 s more, and its sender is the coil itself.
            generator.Trigger(1);
            Host.Run(3f);
            Assert.IsType<SellerioCaptured>(sellerio.CurrentState);
            Assert.Empty(kills);
            var killer = coil;
            Host.Run(1.5f);
            Assert.Same(killer, Assert.Single(kills));
        }

        // The coil sparks in turns (on 2 s, off 3 s): stepping in while it is off is safe until the sparks come back.
        [Fact]
        public void TeslaCoilCapturesOnlyWhileItsSparksAreOn()
        {
            Level(new Vector3(-3f, 0f, 0f), () => Coil(new[] { 2f, 3f }));
            // With Level's 0.1 s the scene has run about 3.1 s, so the first 2 s on-phase is over
            // and the off-phase lasts until about 5.1 s. Sellerio steps in during that gap.
            Host.Run(3f);
            sellerio.transform.position = Vector3.zero;
            Host.Run(1.5f);
            Assert.IsNotType<SellerioCaptured>(sellerio.CurrentState);
            // At about 4.6 s the sparks are still off. At about 5.6 s they are back and catch him.
            Host.Run(1f);
            Assert.IsType<SellerioCaptured>(sellerio.CurrentState);
        }

        [Fact]
        public void PoweredElectricCableKillsSellerioOnContactUnpoweredDoesNot()
        {
            ElectricCable cable = null;
            PowerGenerator generator = null;
            Level(new Vector3(-3f, 0f, 0f), () =>
            {
                cable = Thing<ElectricCable>("ElectricCable", Vector3.zero);
                Box(Child<TriggerHelper>(cable, "Detector").gameObject, Vector3.zero, new Vector3(1f, 1f, 2f), true);
                Child<ParticleSystem>(cable, "Particles");
                Child<Light>(cable, "Light");
                generator = Generator(false, cable.gameObject);
            });
            // He stands inside the unpowered cable's detector for 4 s with no effect.
            sellerio.transform.position = Vector3.zero;
            Host.Run(4f);
            Assert.Empty(kills);

            // He is moved out before the power comes on and back in afterwards, so the capture
            // comes from entering a powered cable.
            sellerio.transform.position = new Vector3(-3f, 0f, 0f);
            generator.Trigger(1);
            Host.Run(0.5f);
            sellerio.transform.position = Vector3.zero;
            Host.Run(1.5f);
            Assert.IsType<SellerioCaptured>(sellerio.CurrentState);
            Assert.Empty(kills);
            var killer = cable;
            var captured = sellerio;
            Host.Run(1f);
            Assert.Same(killer, Assert.Single(kills));
            // The kill also leaves his ragdoll switched on.
            Assert.True(captured.RagdollSwitcher.Ragdoll);
        }

        [Fact]
        public void SteamVentKillsSellerioOnlyWhileItBlows()
        {
            SteamVentTimed vent = null;
            Level(Vector3.zero, () => vent = Vent(Vector3.zero));
            Host.Run(4f);
            Assert.Empty(kills);

            // Trigger(1) starts the vent, and its particles emit within a second. The kill is sent
            // by KillSellerioWithDelay, after a further delay of under 1.2 s.
            vent.Trigger(1);
            Host.Run(1f);
            Assert.True(vent.GetComponentInChildren<ParticleSystem>().enableEmission);
            Assert.Empty(kills);
            var killer = vent.GetComponent<KillSellerioWithDelay>();
            Host.Run(1.2f);
            Assert.Same(killer, Assert.Single(kills));
        }

        [Fact]
        public void TunnelFanAirflowSoundPlaysThroughWhileItsRotorSpins()
        {
            TunnelFan fan = null;
            Level(new Vector3(-8f, 0f, 0f), () =>
            {
                fan = Thing<TunnelFan>("TunnelFan", new Vector3(5f, 0f, 0f));
                for (int i = 0; i < 4; i++)
                    Box(Child<TriggerHelper>(fan, "Detector" + i), Vector3.zero, Vector3.one, true);
                Child<Transform>(fan, "TunnelFanRotor");
                fan.AudioFlow = fan.gameObject.AddComponent<AudioSource>();
                // 60000 samples at 1000 Hz make a 60 s clip, so the play position cannot wrap
                // during the test.
                fan.AudioFlow.clip = AudioClip.Create("Airflow", 60000, 1, 1000, false);
            });
            Host.Run(2f);
            // About 2.1 s of scene time have passed, so a time between 1.5 and 2.2 shows the sound
            // began near scene start and played on without restarting.
            Assert.InRange(fan.AudioFlow.time, 1.5f, 2.2f);
        }

        // Level 1's handler, on Sellerio entering its trigger, unlocks stealth and starts the steam vents.
        [Fact]
        public void Level1HandlerRunsItsStepsWhenSellerioEntersTheTrigger()
        {
            SteamVentTimed vent = null;
            SellerioTrigger zone = null;
            Level(Vector3.zero, () =>
            {
                vent = Vent(new Vector3(8f, 0f, 0f));
                var handler = Thing<SpecialHandler>("SpecialHandler", Vector3.zero);
                handler.SteamVents = new[] { vent.gameObject };
                zone = Thing<SellerioTrigger>("StealthTutorial", new Vector3(3f, 0f, 0f));
                zone.TriggerCollider = Child<TriggerHelper>(zone, "Zone", new Vector3(0f, 1f, 0f));
                Box(zone.TriggerCollider.gameObject, Vector3.zero, new Vector3(1f, 2f, 2f), true);
                // The same handler is listed twice, so entering the zone triggers it with state 4
                // and then with state 5. Together these unlock stealth and start the vents.
                zone.Targets = new Triggerable[] { handler, handler };
                zone.TriggerStates = new[] { 4, 5 };
            });
            // Only movement is allowed beforehand, so the stealth assert can pass only if the
            // handler granted it.
            sellerio.Controllable = Sellerio.ControlFlags.Movement;
            Host.Run(1f);
            Assert.False(vent.IsActive);

            sellerio.transform.position = new Vector3(3f, 0f, 0f);
            Host.Run(0.2f);
            Assert.True(sellerio.IsControllable(Sellerio.ControlFlags.Stealth));
            Assert.True(vent.IsActive);
            Assert.True(vent.GetComponentInChildren<ParticleSystem>().enableEmission);
            // The zone's object is left inactive once it has fired.
            Assert.False(zone.gameObject.activeSelf);
        }

        [Fact]
        public void ConveyorSpawnsItsObjectsInTurnEachInterval()
        {
            Level(Vector3.zero, () =>
            {
                var conveyor = Thing<Conveyor>("Conveyor", new Vector3(5f, 0f, 0f));
                conveyor.type = ConveyorGenerationType.Generating;
                conveyor.interval = 2f;
                conveyor.objects = new[] { Host.Prefab("Crate"), Host.Prefab("Barrel") };
            });
            // With a 2 s interval, 4.6 s of scene time give three spawns, so the first comes at
            // the start. They cycle Crate, Barrel, Crate, and each appears at the conveyor's x and
            // z, 0.5 up, under DynamicObjects.
            Host.Run(4.5f);
            Assert.Equal(new[] { "Crate(Clone)(5.0, 0.5, 0.0)", "Barrel(Clone)(5.0, 0.5, 0.0)", "Crate(Clone)(5.0, 0.5, 0.0)" }, Children("DynamicObjects"));
        }

        [Fact]
        public void MovingBeltCarriesABodyWhileItRuns()
        {
            MovingBelt belt = null;
            Rigidbody crate = null;
            Level(new Vector3(-8f, 0f, 0f), () =>
            {
                belt = Thing<MovingBelt>("Belt", new Vector3(2f, -0.45f, 0f));
                belt.direction = new Vector3(1f, 0f, 0f);
                Box(belt.gameObject, Vector3.zero, new Vector3(8f, 1f, 2f), false);
                crate = Thing<Rigidbody>("Crate", new Vector3(0f, 0.3f, 0f));
                crate.useGravity = false;
                crate.gameObject.AddComponent<MovedByBelt>();
                Box(crate.gameObject, Vector3.zero, new Vector3(0.6f, 0.6f, 0.6f), false);
            });
            Host.Run(1f);
            // Starting at x = 0, the crate reaches 0.8 to 1.1 in 1.1 s, about one unit per second
            // along +x.
            Assert.InRange(crate.position.x, 0.8f, 1.1f);

            // Trigger(0) stops the belt. The crate has no gravity, and its x must then stay
            // exactly where it was.
            belt.Trigger(0);
            var stopped = crate.position.x;
            Host.Run(1f);
            Assert.Equal(stopped, crate.position.x);
        }

        // A pooled body deactivated inside the pusher leaves it without a trigger exit; put back elsewhere, it is not pushed.
        [Fact]
        public void PusherForgetsABodyDeactivatedInsideIt()
        {
            Rigidbody crate = null;
            Level(new Vector3(-8f, 0f, 0f), () =>
            {
                var pusher = Thing<Pusher>("Pusher", new Vector3(5f, 0.5f, 0f));
                Set(pusher, "applyForce", new Vector3(0f, 0f, 0.1f));
                Box(pusher, Vector3.zero, new Vector3(2f, 1f, 2f), true);
                crate = Thing<Rigidbody>("Crate", new Vector3(5f, 0.5f, 0f));
                crate.useGravity = false;
                crate.gameObject.AddComponent<Pushable>();
                Box(crate, Vector3.zero, new Vector3(0.5f, 0.5f, 0.5f), false);
            });
            // The crate starts inside the pusher, so Level's 0.1 s is enough for it to be moving
            // along +z.
            Assert.True(crate.velocity.z > 0f);
            crate.gameObject.SetActive(false);
            Host.Run(0.5f);
            // It is moved to x = -3, far from the pusher, and its velocity is zeroed before
            // reactivation. Any z velocity afterwards could only come from a push.
            crate.transform.position = new Vector3(-3f, 0.5f, 0f);
            crate.velocity = Vector3.zero;
            crate.gameObject.SetActive(true);
            Host.Run(0.5f);
            Assert.Equal(0f, crate.velocity.z);
        }

        [Fact]
        public void ThrowAwayBoxFliesOffWithin25DegreesOfItsAxis()
        {
            var box = Thing<ThrowAwayBox>("Box", Vector3.zero);
            var body = box.gameObject.AddComponent<Rigidbody>();
            body.useGravity = false;
            // There are eight tries from rest. Each flight must stay within ±25° of +x in the x–z
            // plane, measured by Atan2(z, x).
            for (int i = 0; i < 8; i++)
            {
                body.velocity = Vector3.zero;
                box.DrillerCrashed(Vector3.zero);
                Host.Run(0.05f);
                Assert.InRange(Mathf.Atan2(body.velocity.z, body.velocity.x) * Mathf.Rad2Deg, -25f, 25f);
            }
        }

        [Fact]
        public void ConstantRotateOverTurnsAboutItsAxis()
        {
            var thing = Thing<BoxCollider>("Fan", new Vector3(2f, 1f, 0f));
            var rotate = thing.gameObject.AddComponent<ConstantRotateOver>();
            rotate.Axis = Vector3.right;
            rotate.Speed = 90f;
            // At 90°/s about the x axis, one second makes a quarter turn. The right vector stays
            // on x, while up swings to the z axis, so up.y ends near 0.
            Host.Run(1f);
            Assert.InRange(thing.transform.right.x, 0.99f, 1f);
            Assert.InRange(thing.transform.up.y, -0.05f, 0.05f);
        }

        [Fact]
        public void TrashDumperCeilingBobsInPlace()
        {
            var ceiling = Thing<MeshRenderer>("Ceiling", new Vector3(3f, 2f, 1f)).gameObject.AddComponent<TrashDumperCeiling>();
            Host.Run(1.5f);
            // After 1.5 s, x and z must be exactly unchanged and y up by 0.05 to 0.1, so the
            // motion is purely vertical.
            Assert.Equal(3f, ceiling.transform.position.x);
            Assert.Equal(1f, ceiling.transform.position.z);
            Assert.InRange(ceiling.transform.position.y, 2.05f, 2.1f);
        }

        [Fact]
        public void RailCarRunsItsTrackAndComesBackAfterTheEnd()
        {
            RailCar car = null;
            Level(new Vector3(-8f, 0f, 0f), () =>
            {
                new GameObject("RailTrackManager").AddComponent<RailTrackManager>();
                var track = Thing<RailTrack>("Track", Vector3.zero);
                track.Vertices = new List<Vector3> { Vector3.zero, new Vector3(4f, 0f, 0f), new Vector3(4f, 0f, 4f) };
                track.RailEndPoint = Thing<RailEndPoint>("End", new Vector3(4f, 0f, 4f));
                track.RailEndPoint.Destroyer = true;
                var start = Thing<RailEndPoint>("Start", Vector3.zero);
                start.Generator = true;
                start.RailTrack = track;
                car = Thing<RailCar>("Car", Vector3.zero);
                Child<Transform>(car, "Physics");
                Child<Transform>(car, "MonorailMiniCar");
                car.Speed = 2f;
                var controller = Thing<MiniMonorailController>("Monorail", Vector3.zero);
                controller.Cars = new List<RailCar> { car };
                // Both delays are 0.5 s, so the first launch and the later relaunch each come
                // within half a second.
                controller.MinimalDelay = controller.InitialDelay = 0.5f;
            });
            Assert.False(car.IsUsed);
            Host.Run(0.5f);
            Assert.True(car.IsUsed);
            // At speed 2, the track (4 along x, then 4 along z) takes 4 s. About 2.5 s after
            // launch the car has covered roughly 5 units: the whole x leg and 1 to 1.5 of the z
            // leg.
            Host.Run(2.5f);
            Assert.Equal(4f, car.transform.position.x);
            Assert.InRange(car.transform.position.z, 1f, 1.5f);
            // By now the car has passed the Destroyer end and is freed. Half a second later it has
            // been sent again and is still within 0.5 of the start.
            Host.Run(1.6f);
            Assert.False(car.IsUsed);
            Host.Run(0.5f);
            Assert.True(car.IsUsed);
            Assert.InRange(car.transform.position.x, 0f, 0.5f);
        }

        // Each line shows on its speaker's display in turn; the post-dialogue trigger puts a message on the pager.
        [Fact]
        public void DialogueShowsItsLinesThenItsTriggerPutsAMessageOnThePager()
        {
            DialogueLevel(false);
            director.Trigger(0);
            Host.Run(1f);
            Assert.True(overseerDisplay.DialogueCanvas.gameObject.activeSelf);
            // The shown text ends with a space after the scripted line.
            Assert.Equal("Who goes there ", overseerDisplay.DialogueText.text);
            Assert.False(sellerioDisplay.DialogueCanvas.gameObject.activeSelf);
            // Each line's 2 s timeout moves the dialogue on: the Overseer's canvas closes,
            // Sellerio's line shows, and the pager stays empty until that line ends.
            Host.Run(2f);
            Assert.False(overseerDisplay.DialogueCanvas.gameObject.activeSelf);
            Assert.Equal("Just a cleaner ", sellerioDisplay.DialogueText.text);
            Assert.Equal("", pager.text);
            Host.Run(2f);
            Assert.False(sellerioDisplay.DialogueCanvas.gameObject.activeSelf);
            // After the second timeout, the post-dialogue trigger puts its message on the pager
            // and makes it visible.
            Assert.Equal("Find the exit ", pager.text);
            Assert.True(pager.gameObject.activeInHierarchy);
            EventManager.FireEvent(new PagerMessageEvent(this) { MessageType = PagerMessageType.ObjectiveUpdate, Message = "1\n2\n3\n4\n5\n6\n7" });
            Host.Run(10f);
            // Of the seven-line objective, after 10 s only the last four lines remain, each ending
            // with a newline. 4 s later the pager is cleared.
            Assert.Equal("4\n5\n6\n7\n", pager.text);
            Host.Run(4f);
            Assert.Equal("", pager.text);
        }

        // In cinematics the skip button comes after the input block; Cancel (Left Shift) ends the dialogue at once,
        // and its trigger still fires, once.
        [Fact]
        public void SkippedDialogueClosesAndStillFiresItsTriggerOnce()
        {
            int messages = 0;
            DialogueLevel(true);
            // Counts every pager message, so the final assert catches a trigger that fires twice.
            EventManager.Register<PagerMessageEvent>(e => messages++);
            director.Trigger(0);
            // The run lasts long enough for cinematics mode to be on when Cancel is pressed.
            Host.Run(1.7f);
            Assert.True(GameManager.Instance.CinematicsDisplayed);
            Host.KeyDown(KeyCode.LeftShift);
            // A single step with the key down closes both the dialogue and cinematics mode.
            Host.Step();
            Host.KeyUp(KeyCode.LeftShift);
            Assert.False(overseerDisplay.DialogueCanvas.gameObject.activeSelf);
            Assert.False(GameManager.Instance.CinematicsDisplayed);
            Host.Run(4f);
            Assert.False(sellerioDisplay.DialogueCanvas.gameObject.activeSelf);
            Assert.Equal("Find the exit ", pager.text);
            Assert.Equal(1, messages);
        }

        /// <summary>
        /// Filled by DialogueLevel's builder when the scene loads; the dialogue tests read them
        /// after it returns.
        /// </summary>
        DialogueDirector director;
        DialogueDisplay overseerDisplay, sellerioDisplay;
        Text pager;

        // Two lines, the Overseer's then Sellerio's, then a pager message.
        void DialogueLevel(bool cinematics) => Level(Vector3.zero, () =>
        {
            var p = Thing<Gui3Pager>("Pager", Vector3.zero);
            p.Pager = Child<Transform>(p, "Screen").gameObject;
            pager = p.Text = Child<Text>(p.Pager, "Text");
            // GameObject.Find can see the Main Camera because Level's builder creates it before
            // calling build.
            var cinema = Child<CinematicsCamera>(GameObject.Find("Main Camera"), "Cinematics");
            var stripes = Child<CinematicsStripes>(cinema, "Stripes");
            Child<Transform>(stripes, "TopStripe");
            Child<Transform>(stripes, "BottomStripe");
            var skip = Child<GUIButtonSkipCinematics>(cinema, "Skip");
            skip.gameObject.AddComponent<AudioSource>();
            skip.CinematicsCamera = cinema;
            // The skip button and the cinematics camera hold references to each other.
            cinema.SkipButton = skip.gameObject;
            director = Thing<DialogueDirector>("Dialogues", Vector3.zero);
            var audio = director.SpeakersAudio = director.gameObject.AddComponent<DialogueSpeakersAudio>();
            audio.OverseerAudio = Child<AudioSource>(director, "OverseerAudio");
            audio.SellerioAudio = Child<AudioSource>(director, "SellerioAudio");
            audio.ImprisonedSellerioAudio = Child<AudioSource>(director, "ImprisonedAudio");
            overseerDisplay = Display(director, SpeakerName.Overseer);
            sellerioDisplay = Display(director, SpeakerName.Sellerio);
            var script = director.gameObject.AddComponent<DialogueScript>();
            script.UseCinematics = cinematics;
            script.Lines.Add(new DialogueLine { Speaker = SpeakerName.Overseer, DialogueLineText = "Who goes there", DialogueLineTimeout = 2f });
            script.Lines.Add(new DialogueLine { Speaker = SpeakerName.Sellerio, DialogueLineText = "Just a cleaner", DialogueLineTimeout = 2f });
            var message = Thing<PagerMessageTrigger>("Objective", Vector3.zero);
            message.Message = "Find the exit";
            message.MessageType = PagerMessageType.Other;
            script.PostDialogueTrigger = message;
            director.Scripts = new[] { script };
        });

        // Level 2's hiding tutorial focuses the camera on its info board, which then shows its text and takes
        // the input; its OK (Action) opens what it guards; the tutorial's next step puts the shipped string on it.
        [Fact]
        public void FocusedInfoBoardShowsItsTextAndItsOkOpensWhatItGuards()
        {
            HoverBoard board = null;
            HidingTutorial tutorial = null;
            GameObject lamp = null;
            Level(Vector3.zero, () =>
            {
                board = Thing<HoverBoard>("Board", new Vector3(2f, 1f, 0f));
                Child<MeshRenderer>(board, "Text").gameObject.AddComponent<LocalizedTextMeshGamepad>().Key = "MAINMENU_TUTORIAL";
                Child<GUIButtonObject>(board, "RailRight").gameObject.AddComponent<ActiveObject>();
                Child<TextMesh>(board, "TextOK");
                board.RevealTextAfterFocus = true;
                var enabler = Thing<ObjectsEnabler>("Enabler", Vector3.zero);
                enabler.Objects = new[] { lamp = new GameObject("Lamp") };
                lamp.SetActive(false);
                board.Targets = new Triggerable[] { enabler };
                tutorial = Thing<HidingTutorial>("Tutorial", Vector3.zero);
                Set(tutorial, "tutorialBoard", board);
                Set(tutorial, "hidingSpotButton", Child<GUIButtonObject>(tutorial, "Spot"));
            });
            var text = board.transform.Find("Text");
            // RevealTextAfterFocus keeps the text renderer off until the board is focused.
            Assert.False(text.GetComponent<MeshRenderer>().enabled);
            tutorial.Trigger(0);
            // One step after the tutorial's step 0, the text shows and the OK label is filled in.
            Host.Step();
            Assert.True(text.GetComponent<MeshRenderer>().enabled);
            Assert.Equal("OK", board.transform.Find("TextOK").GetComponent<TextMesh>().text);
            // E is the Action key. Press and release each get a step, after which the OK has
            // triggered the enabler and the lamp, inactive so far, is on.
            Host.KeyDown(KeyCode.E);
            Host.Step();
            Host.KeyUp(KeyCode.E);
            Host.Step();
            Assert.True(lamp.activeSelf);
            // The board no longer holds the captured input afterwards.
            Assert.Null(GameManager.Instance.GetCapturedInput(true));
            tutorial.Trigger(1);
            // Step 1 replaces the text at once, with no step in between.
            Assert.Equal("Tap outside the cover to step out of it.", text.GetComponent<TextMesh>().text);
        }

        // A tap on a wobling sends Sellerio to free it; it counts in the level state and the score.
        [Fact]
        public void TappedWoblingCountsInTheLevelStateAndScore()
        {
            // Layer 8 is named GUI3 before the scene builds, and the wobling's button is put on
            // that layer so the tap can hit it.
            Host.SetLayer(8, "GUI3");
            WoblingBonus wobling = null;
            Level(Vector3.zero, () =>
            {
                new GameObject("PathFinder").AddComponent<NewPathFinder>();
                wobling = Thing<WoblingBonus>("Wobling", new Vector3(2f, 0f, 2.2f));
                wobling.gameObject.AddComponent<CharacterMovement>();
                wobling.gameObject.AddComponent<Rigidbody>().useGravity = false;
                wobling.gameObject.AddComponent<CharacterRotation>();
                wobling.WoblingBonusAudio = wobling.gameObject.AddComponent<AudioSource>();
                Set(wobling.gameObject.AddComponent<ScriptedMovement>(), "Waypoints", new[] { new Vector3(-1.5f, 0f, 3.5f) });
                Set(wobling.gameObject.AddComponent<Collectible>(), "collectibleId", "Wobling1");
                Child<ActiveObject>(wobling, "Light");
                var button = Child<GUIButtonObject>(wobling, "Button", new Vector3(0f, 0.5f, -0.5f));
                button.gameObject.layer = 8;
                button.GetComponent<Rigidbody>().isKinematic = true;
                Box(button.gameObject, Vector3.zero, Vector3.one, true);
            }, 4);
            var level = CurrentLevelState.Instance;
            // The score is read before the tap, so the last assert checks only the change.
            int score = level.GetScore(false);
            // The button's world position is projected through Camera.main to get the screen point
            // to tap.
            Vector3 at = Camera.main.WorldToScreenPoint(wobling.transform.Find("Button").position);
            Host.Tap(at.x, at.y);
            Host.Run(6f);
            Assert.True(wobling.GetComponent<Collectible>().IsCollected);
            Assert.True(level.IsCollected("Wobling1"));
            Assert.Equal(1, level.CollectedCount);
            // Freeing the wobling adds exactly CollectibleScore to the score.
            Assert.Equal(score + CurrentLevelState.CollectibleScore, level.GetScore(false));
        }

        // The small room shipped under Resources/Levels: tiles, Sellerio's spawner, a push button opening a blast door.
        [Fact]
        public void LevelManagerBuildsTheRoomFromItsXml()
        {
            // A null log file turns file logging off.
            var levels = Room(null);
            levels.LoadLevel("SmallRoom");
            Host.Step();
            // Each tile and object is listed as name plus position, in hierarchy order. Floors sit
            // 2 units apart at y = 2, and walls at y = 4.
            Assert.Equal(new[] { "SellerioSpawner(-4.0, 4.0, 0.0)", "PushButton(-2.0, 4.0, 0.0)", "Floor(-4.0, 2.0, 0.0)", "Floor(-2.0, 2.0, 0.0)", "Floor(0.0, 2.0, 0.0)",
                "Floor(2.0, 2.0, 0.0)", "WallBack(-4.0, 4.0, 0.0)", "WallBack(-2.0, 4.0, 0.0)", "WallBack(0.0, 4.0, 0.0)", "WallBack(2.0, 4.0, 0.0)" }, Children("DynamicObjects"));
            Assert.Equal(new[] { "BlastDoor(0.0, 4.0, 0.0)" }, Children("EnviroObjects"));
            var door = Object.FindObjectOfType<BlastDoor>();

            // DoTrigger presses the push button: the door is open within 1 s and closed again 3 s
            // later.
            Object.FindObjectOfType<ManualTrigger>().DoTrigger();
            Host.Run(1f);
            Assert.True(door.IsOpen);
            Host.Run(3f);
            Assert.True(door.IsClosed);

            // EnviroManager is found by name in LevelManager's assembly and called by reflection.
            // Cell (3, 1) lands at (2, 4, 0), since by the positions above, cells are 2 units
            // apart and column 0 is at x = -4.
            var enviro = Object.FindObjectOfType(typeof(LevelManager).Assembly.GetType("EnviroManager"));
            enviro.GetType().GetMethod("AddEnviroObject").Invoke(enviro, new object[] { EnviroObject.PowerGenerator, 3, 1, null });
            Assert.Equal(new[] { "BlastDoor(0.0, 4.0, 0.0)", "PowerGenerator(2.0, 4.0, 0.0)" }, Children("EnviroObjects"));
        }

        // The logger writes what the game logs into its HTML file, closed when the logger goes.
        [Fact]
        public void LoggerWritesTheLevelLoadIntoItsHtmlLog()
        {
            string file = Path.Combine(Host.PersistentDataPath, "log.html");
            // The logger writes into the data directory, which may not exist yet.
            Directory.CreateDirectory(Host.PersistentDataPath);
            var levels = Room(file);
            // One step before LoadLevel lets the logger start, so the level load is logged.
            Host.Step();
            levels.LoadLevel("SmallRoom");
            // The file is read only after the logger is destroyed and a step has passed, when its
            // closing tags are written.
            Object.Destroy(Object.FindObjectOfType<Logger>().gameObject);
            Host.Step();
            string html = File.ReadAllText(file);
            Assert.StartsWith("<html><head><title>sellerio log</title>", html);
            Assert.Contains("<span class=\"gamelogic\">gamelogic</span><span class=\"bullet\">&bull;</span>Loading level <i>SmallRoom</i> from Resources</p>", html);
            Assert.Contains("Layers processed</p>", html);
            // The check includes Environment.NewLine, so the closing tags end with a line break.
            Assert.EndsWith("</body></html>" + Environment.NewLine, html);
        }

        // Two taps on the mute button recorded, saved by Xml_Manager as the level goes, replay in its next run: the
        // game reads each recorded touch once, in order; the first tap mutes, the second unmutes.
        [Fact]
        public void RecordedTapsOnTheMuteButtonReplayInTheLevelsNextRun()
        {
            Host.SetLayer(8, "GUI3");
            string saved = Path.Combine("Assets", "Resources", "SavedGameplay");
            bool replay = false;
            // build reads replay when it runs, so the same lambda first builds a recording scene
            // and then a replaying one.
            Action build = () =>
            {
                var mute = Thing<GUIButtonUnMute>("Mute", new Vector3(2f, 1f, 0f));
                mute.gameObject.layer = 8;
                mute.GetComponent<Rigidbody>().isKinematic = true;
                Box(mute.gameObject, Vector3.zero, Vector3.one, true);
                Child<MeshRenderer>(mute, "Icon");
                mute.AudioClick = mute.gameObject.AddComponent<AudioSource>();
                var recorder = Thing<InputRecorder>("Recorder", Vector3.zero);
                recorder.Record = !replay;
                // The replay uses the first Actions_*.xml file in the saved folder.
                recorder.ReplayFile = replay ? Directory.GetFiles(saved, "Actions_*.xml")[0] : null;
            };
            Level(Vector3.zero, build);
            Vector3 at = Camera.main.WorldToScreenPoint(new Vector3(2f, 1f, 0f));
            // Two taps half a second apart: the first mutes, the second unmutes.
            for (int i = 0; i < 2; i++)
            {
                Host.Tap(at.x, at.y);
                Host.Run(0.5f);
            }
            replay = true;
            Level(Vector3.zero, build);
            // The folder is deleted once the replay scene is loaded, so no recording is left for
            // later runs.
            Directory.Delete(saved, true);
            var phases = new List<TouchPhase>();
            // The 48 single steps cover both replayed taps. Each touch phase is logged once as it
            // is seen, and by frame 18 the first tap has muted.
            for (int frame = 0; frame < 48; frame++)
            {
                Host.Step();
                if (InputBroker.touchCount > 0)
                    phases.Add(InputBroker.GetTouch(0).phase);
                if (frame == 18)
                    Assert.True(MusicManager.Instance.IsMuted);
            }
            Assert.Equal(new[] { TouchPhase.Began, TouchPhase.Ended, TouchPhase.Began, TouchPhase.Ended }, phases);
            Assert.False(MusicManager.Instance.IsMuted);
        }

        /// <summary>
        /// Builds a logger, then a LevelManager with its tile and object prefabs, then an
        /// EnviroManager with its blast door and power generator. Only the LevelManager is
        /// returned.
        /// </summary>
        static LevelManager Room(string logFile)
        {
            var logger = new GameObject("Logger").AddComponent<Logger>();
            logger.LogToFile = logFile != null;
            logger.FileName = logFile;
            var levels = new GameObject("LevelManager").AddComponent<LevelManager>();
            levels.frontBasicFloorStraight = Host.Prefab("Floor");
            levels.wallBack = Host.Prefab("WallBack");
            levels.sellerioSpawner = Host.Prefab("SellerioSpawner");
            levels.pushButton = Host.Prefab("PushButton").AddComponent<ManualTrigger>();
            // The push button gets one empty target slot.
            levels.pushButton.Targets = new Triggerable[1];
            // EnviroManager is looked up by its plain name in LevelManager's assembly and added as
            // a Component.
            var enviro = new GameObject("EnviroManager").AddComponent(typeof(LevelManager).Assembly.GetType("EnviroManager"));
            var door = Host.Prefab("BlastDoor");
            Child<Transform>(door, "Door");
            Set(enviro, "BlastDoor", door.AddComponent<BlastDoor>());
            var generator = Host.Prefab("PowerGenerator");
            Child<MeshRenderer>(generator, "PowerGenerator").material = new Material(Shader.Find("Mobile/Diffuse"));
            Set(enviro, "PowerGenerator", generator.AddComponent<PowerGenerator>());
            generator.GetComponent<PowerGenerator>().PowerGeneratorOnline = generator.AddComponent<AudioSource>();
            return levels;
        }

        /// <summary>
        /// Lists each direct child of the named root as name plus position. Vector3's ToString
        /// prints one decimal place, as in (5.0, 0.5, 0.0). If no object has that name, this
        /// throws.
        /// </summary>
        static List<string> Children(string root)
        {
            var names = new List<string>();
            foreach (Transform t in GameObject.Find(root).transform)
                names.Add(t.name + t.position);
            return names;
        }

        /// <summary>
        /// Makes a speaker's display, named after the enum value, with a canvas and text, and
        /// registers it with the director for that speaker.
        /// </summary>
        static DialogueDisplay Display(DialogueDirector director, SpeakerName speaker)
        {
            var display = Thing<DialogueDisplay>(speaker + "Display", Vector3.zero);
            display.DialogueCanvas = Child<Canvas>(display, "Canvas");
            display.DialogueText = Child<Text>(display.DialogueCanvas, "Text");
            director.Speakers.Add(new DialogueSpeaker { Speaker = speaker, Display = display });
            return display;
        }

        /// <summary>
        /// Builds a Tesla coil at the origin with upper sparks and a 1×2×1 trigger detector. Its
        /// on/off phases come from intervals.
        /// </summary>
        static TeslaCoil Coil(float[] intervals)
        {
            var coil = Thing<TeslaCoil>("TeslaCoil", Vector3.zero);
            coil.UpperIntervals = intervals;
            Box(Child<TriggerHelper>(coil, "UpperDetector").gameObject, Vector3.zero, new Vector3(1f, 2f, 1f), true);
            Child<Transform>(coil, "UpperSparks");
            return coil;
        }

        /// <summary>
        /// The vent starts off, and KillSellerioWithDelay sits on the same object as the vent.
        /// </summary>
        SteamVentTimed Vent(Vector3 at)
        {
            var vent = Thing<SteamVentTimed>("SteamVent", at);
            vent.gameObject.AddComponent<KillSellerioWithDelay>();
            vent.IsEnabledFromStart = false;
            Box(Child<TriggerHelper>(vent, "Steam").gameObject, new Vector3(0f, 0.5f, 0f), new Vector3(1f, 1f, 1f), true);
            Child<ParticleSystem>(vent, "Particles");
            return vent;
        }

        /// <summary>
        /// Builds a power generator that starts on or off according to on, and powers each object
        /// given.
        /// </summary>
        PowerGenerator Generator(bool on, params GameObject[] powered)
        {
            var g = new GameObject("Generator");
            Child<MeshRenderer>(g, "PowerGenerator").material = new Material(Shader.Find("Mobile/Diffuse"));
            var generator = g.AddComponent<PowerGenerator>();
            generator.PowerGeneratorOnline = g.AddComponent<AudioSource>();
            generator.DefaultPowerEnabled = on;
            generator.PoweredObjectsList = new List<GameObject>(powered);
            return generator;
        }

        /// <summary>
        /// Creates a named object at position and returns the one component added to it.
        /// </summary>
        static T Thing<T>(string name, Vector3 position) where T : Component
        {
            var g = new GameObject(name);
            g.transform.position = position;
            return g.AddComponent<T>();
        }


        // With a gamepad plugged in, the bumpers enter the cheat codes: LLLLR hides the GUI, RRRRL shows it, LLLLL
        // turns it off for good.
        [Fact]
        public void GamepadBumperCheatCodesToggleTheGui()
        {
            GameObject objective = null;
            Level(Vector3.zero, () =>
            {
                new GameObject("Cheats").AddComponent<Assets.Scripts.Helpers.CheatingConsole>();
                objective = Thing<GUIButtonInvokeObjective>("Objective", Vector3.zero).gameObject;
            });
            // Reporting a joystick name makes the game see a gamepad after one step. Calling with
            // no names removes it again.
            Host.SetJoysticks("Controller (XBOX 360 For Windows)");
            Host.Step();
            Assert.True(GameManager.Instance.GamepadConnected);
            Bumpers("LLLLR");
            Assert.False(objective.activeSelf);
            Bumpers("RRRRL");
            Assert.True(objective.activeSelf);
            Bumpers("LLLLL");
            Assert.False(GameManager.Instance.AllowGUI);
            Host.SetJoysticks();
            Host.Step();
            Assert.False(GameManager.Instance.GamepadConnected);
        }

        /// <summary>
        /// Each press and release gets its own step, so every letter is a separate key-down. L is
        /// button 4 and R is button 5.
        /// </summary>
        static void Bumpers(string code)
        {
            foreach (char c in code)
            {
                var bumper = c == 'L' ? KeyCode.JoystickButton4 : KeyCode.JoystickButton5;
                Host.KeyDown(bumper);
                Host.Step();
                Host.KeyUp(bumper);
                Host.Step();
            }
        }
    }
}
