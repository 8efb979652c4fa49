/*
 * Tests level devices in scenes assembled from the game's own components: doors, trigger commands,
 * power and lightmaps, bridges, minigames, the crane and lifts. Level builds a managed scene with
 * a floor, a camera and a Sellerio, and stores camera and sellerio in fields that TapOn and the
 * tests use. Scene builds a bare one. Thing, Child, Box, Set and Button assemble objects, and
 * Device adds a trigger, light and tap target in one go. Tests then call DoTrigger, Trigger or
 * TapOn, advance time with Host and assert on device state or on event senders gathered by Watch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Crane;
using Assets.Scripts.ProgressMeter;
using Assets.Scripts.Triggers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Level devices in small scenes built from the game's own components.
    public class DeviceTests : SceneTest
    {
        /// <summary>
        /// Both fields are filled by Level's scene callback; tests built with Scene leave them
        /// unset, and TapOn needs camera.
        /// </summary>
        Sellerio sellerio;
        Camera camera;

        [Fact]
        public void LeverPullsOpenThenCloseABlastDoor()
        {
            BlastDoor door = null;
            Lever lever = null;
            Level(() =>
            {
                door = Door();
                // The lever at (3,0,0.5) targets the door at x 8, and SingleUse false lets a
                // second pull close the door again.
                lever = Device<Lever>(new Vector3(3f, 0f, 0.5f), door);
                lever.LeverAudio = lever.gameObject.AddComponent<AudioSource>();
                lever.SingleUse = false;
                Child<Transform>(lever, "Lever_0");
            });
            // Each tap is followed by 6 s, enough for the door to finish moving before IsOpen or
            // IsClosed is checked.
            TapOn(lever);
            Host.Run(6f);
            Assert.True(door.IsOpen);
            TapOn(lever);
            Host.Run(6f);
            Assert.True(door.IsClosed);
        }

        [Fact]
        public void TriggerCommandsComputeEachTargetsNewState()
        {
            ManualTrigger trigger = null;
            var targets = new LiftToggler[8];
            Scene(() =>
            {
                // Scene suffices here: DoTrigger is called directly, so no managers or taps are
                // needed.
                trigger = Thing<ManualTrigger>("Trigger", Vector3.zero);
                for (int i = 0; i < targets.Length; i++)
                    targets[i] = Thing<LiftToggler>("Target" + i, Vector3.zero);
            });
            int[] before = { 1, 1, 1, 1, 3, 0, 1, 2 };
            for (int i = 0; i < targets.Length; i++)
                targets[i].TriggerState = before[i];
            // Target i gets command i and, for Set, the value in TriggerStates[i].
            trigger.Targets = targets;
            // Set, Noop, Increment, Decrement, RotateRight, RotateLeft, Switch, Default (here Increment).
            trigger.TriggerCommands = Array.ConvertAll(new[] { 0, 1, 2, 3, 4, 5, 6, 7 }, c => (Trigger.TriggerCommand)c);
            trigger.TriggerStates = new[] { 5, -1, -1, -1, -1, -1, -1, -1 };
            trigger.TriggerState = 4;
            trigger.DefaultTriggerCommand = Trigger.TriggerCommand.Increment;
            targets[1].TriggerEnabled = false;

            // Expected per target: Set gives 5 from its TriggerStates entry. The disabled target 1
            // keeps 1. Increment makes 1→2, Decrement 1→0, RotateRight 3→0 and RotateLeft 0→3.
            // Switch makes 1→0, and Default, here Increment, makes 2→3. For this set of targets
            // DoTrigger returns false.
            Assert.False(trigger.DoTrigger());
            Assert.Equal(new[] { 5, 1, 2, 0, 0, 3, 0, 3 }, Array.ConvertAll(targets, t => t.TriggerState));

            trigger.Targets = new Triggerable[0];
            // With the targets emptied, SetTarget makes target 3 (now 0) the only one; index 0's
            // Set moves it to 5, and this time DoTrigger returns true.
            trigger.SetTarget(targets[3]);
            Assert.True(trigger.DoTrigger());
            Assert.Equal(5, targets[3].TriggerState);
        }

        [Fact]
        public void BoundAndReadsItsOwnValueUntilBoundThenBoth()
        {
            // BoundBoolVarAnd reads its own value until BoundTo is set, then its own value ANDed
            // with the bound one. Its own true reads true, and binding to false reads false. Each
            // of the two changes raises Changed, so changes ends at 2.
            var and = new BoundBoolVarAnd(false);
            int changes = 0;
            and.Changed += delegate { changes++; };
            and.Value = true;
            Assert.True(and.Value);
            and.BoundTo = new ObservableVar<bool>(false);
            Assert.False(and.Value);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void DoorControlsOpenAndClosePrisonAndVentDoors()
        {
            PrisonDoor prison = null;
            VentDoor vent = null;
            var controls = new ManualTrigger[3];
            Scene(() =>
            {
                Child<Transform>(prison = Thing<PrisonDoor>("PrisonDoor", Vector3.zero), "PrisonBarsDoorsDoors");
                Child<TriggerHelper>(vent = Thing<VentDoor>("VentDoor", new Vector3(4f, 0f, 0f)), "Door");
                for (int i = 0; i < 3; i++)
                {
                    var pc = Thing<PrisonDoorControl>("Control" + i, Vector3.zero);
                    pc.Action = (PrisonDoorControl.DoorState)i;
                    pc.Doors = new[] { prison };
                    var vc = pc.gameObject.AddComponent<VentDoorControl>();
                    vc.Action = (VentDoorControl.DoorState)i;
                    vc.Doors = new[] { vent };
                    (controls[i] = pc.gameObject.AddComponent<ManualTrigger>()).Targets = new Triggerable[] { pc, vc };
                }
            });
            // Open, Close, Toggle: each pull, whether both doors end up open.
            foreach (var (control, opened) in new[] { (1, false), (0, true), (0, true), (2, false), (2, true), (1, false) })
            {
                // Close first keeps both shut; Open twice keeps them open; Toggle shuts them, a
                // second Toggle reopens them, and Close shuts them. Each step waits 1 s, then
                // checks open and closed on both doors together.
                controls[control].DoTrigger();
                Host.Run(1f);
                Assert.Equal((opened, opened, !opened, !opened), (prison.IsOpen, vent.IsOpen, prison.IsClosed, vent.IsClosed));
            }
        }

        [Fact]
        public void PowerGeneratorSwitchedOffUnpowersItsDevicesAndLights()
        {
            PowerGenerator generator = null;
            RegularLight lamp = null;
            HangingLight hanging = null;
            ManualTrigger lever = null;
            var resources = Host.ResourcesPath;
            // ResourcesPath points at a folder under PersistentDataPath while the scene is built,
            // and is put back right after.
            Host.ResourcesPath = Path.Combine(Host.PersistentDataPath, "Resources");
            string folder = Directory.CreateDirectory(Path.Combine(Host.ResourcesPath, "Scenes", "Lit")).FullName;
            // The sets file gives set default, with light probes Probes and lightmaps Day0 and
            // Day1, and set Dark with lightmap Dark0 only; the files it names are written empty.
            foreach (var file in new[] { "Day0.png", "Day1.png", "Dark0.png", "Probes.asset" })
                File.WriteAllText(Path.Combine(folder, file), "");
            File.WriteAllText(Path.Combine(folder, "Sets.xml"), "<?xml version=\"1.0\"?><LightmapSetInfos><LightmapSetInfo Name=\"default\"><LightProbes Path=\"Probes\"/>"
                + "<Lightmaps><Lightmap Path=\"Day0\"/><Lightmap Path=\"Day1\"/></Lightmaps></LightmapSetInfo>"
                + "<LightmapSetInfo Name=\"Dark\"><Lightmaps><Lightmap Path=\"Dark0\"/></Lightmaps></LightmapSetInfo></LightmapSetInfos>");
            Scene(() =>
            {
                generator = Thing<PowerGenerator>("Generator", Vector3.zero);
                (generator.LightmapManager = Thing<LightmapManager>("Lightmaps", Vector3.zero)).LightmapSetsFile = "Lit/Sets";
                generator.LightmapSetName = "Dark";
                Child<MeshRenderer>(generator, "PowerGenerator");
                Child<Light>(generator, "Glow");
                generator.PowerGeneratorOnline = generator.gameObject.AddComponent<AudioSource>();
                // The lamp's light starts at intensity 0.8, the value the powered check expects
                // back.
                Child<Light>(lamp = Thing<RegularLight>("Lamp", Vector3.zero), "Light").intensity = 0.8f;
                var collection = new GameObject("Lights");
                Child<Transform>(hanging = Child<HangingLight>(collection.transform, "Hanging"), "Cylinder");
                // One lone object and one collection are powered by the generator; the lever's
                // Switch command turns it on and off.
                generator.PoweredObjectsList.Add(lamp.gameObject);
                generator.PoweredObjectCollectionsList.Add(collection);
                (lever = Thing<ManualTrigger>("Lever", Vector3.zero)).Targets = new Triggerable[] { generator };
                lever.DefaultTriggerCommand = Trigger.TriggerCommand.Switch;
            });
            Host.ResourcesPath = resources;
            Host.Step();
            Light glow = generator.GetComponentInChildren<Light>(), light = lamp.GetComponentInChildren<Light>();
            // Powered: generator, lamp and hanging light are on, the Cylinder is active, the
            // lights are at 0.8 and 0.33, and the lightmaps are Day0 and Day1. Unpowered: the
            // lights are at 0, and only the first map becomes Dark0 while Day1 stays. The third
            // pass checks that switching back restores the powered state.
            foreach (bool on in new[] { true, false, true })
            {
                Assert.Equal((on, on, on, on), (generator.PowerEnabled, lamp.IsPowered, hanging.IsPowered, hanging.transform.Find("Cylinder").gameObject.activeSelf));
                Assert.Equal((on ? 0.8f : 0f, on ? 0.33f : 0f), (light.intensity, glow.intensity));
                Assert.Equal(on ? new[] { "Day0", "Day1" } : new[] { "Dark0", "Day1" }, Array.ConvertAll(LightmapSettings.lightmaps, l => l.lightmapFar.name));
                lever.DoTrigger();
            }
            // Its sets file gone, the manager falls back on the scene's own lightmaps, here without light probes.
            LightmapSettings.lightProbes = null;
            // The last pull in the loop left the generator off, so the expected maps are still
            // Dark0 and Day1, and ResourcesPath no longer points at the written files.
            generator.LightmapManager.Refresh();
            Assert.Equal(new[] { "Dark0", "Day1" }, Array.ConvertAll(LightmapSettings.lightmaps, l => l.lightmapFar.name));
        }

        [Fact]
        public void BridgeRaisesAndLowersItsPiecesInItsModeAndDownOnAlarm()
        {
            Bridge twoState = null, autoReturn = null, onAlarm = null;
            Scene(() =>
            {
                // Three bridges with three pieces each: a TwoState and an AutoReturn one both
                // start down, and a TwoState one starts raised and goes down on alarm.
                twoState = NewBridge(Bridge.BridgeType.TwoState, Bridge.BridgeBuildType.Linear);
                autoReturn = NewBridge(Bridge.BridgeType.AutoReturn, Bridge.BridgeBuildType.AtOnce);
                autoReturn.UpTime = 1f;
                onAlarm = NewBridge(Bridge.BridgeType.TwoState, Bridge.BridgeBuildType.Linear);
                onAlarm.InitialState = Bridge.BridgeInitialState.Raised;
                onAlarm.DownOnAlarm = true;
            });
            // Both down bridges accept the first Trigger, but a second Trigger on twoState right
            // away returns false. After 0.6 s all nine pieces are raised, and autoReturn refuses a
            // Trigger.
            Assert.True(twoState.Trigger(0) && autoReturn.Trigger(0));
            Assert.False(twoState.Trigger(0));
            Host.Run(0.6f);
            Assert.Equal((3, 3, 3), (Raised(twoState), Raised(autoReturn), Raised(onAlarm)));
            Assert.False(autoReturn.Trigger(0));
            // After 1.5 s of alarm, autoReturn has come down by itself after its UpTime of 1 s,
            // and onAlarm is down because of the alarm, while twoState stays up.
            EventManager.FireEvent(new IntruderFoundAlarmEvent(this, Vector3.zero));
            Host.Run(1.5f);
            Assert.Equal((3, 0, 0), (Raised(twoState), Raised(autoReturn), Raised(onAlarm)));
            // twoState accepts a Trigger to lower it. After the alarm is cancelled, onAlarm is
            // expected to rise again, so 0.6 s later the counts are 0 and 3.
            Assert.True(twoState.Trigger(0));
            EventManager.FireEvent(new CancelAlarmEvent(this, Vector3.zero));
            Host.Run(0.6f);
            Assert.Equal((0, 3), (Raised(twoState), Raised(onAlarm)));
        }

        /// <summary>
        /// Three pieces one unit apart along x, each with the BridgeTile child that Raised
        /// inspects.
        /// </summary>
        static Bridge NewBridge(Bridge.BridgeType type, Bridge.BridgeBuildType build)
        {
            var bridge = Thing<Bridge>("Bridge" + type, Vector3.zero);
            bridge.Type = type;
            bridge.BuildType = build;
            bridge.BridgeAudio = bridge.gameObject.AddComponent<AudioSource>();
            for (int i = 0; i < 3; i++)
                Child<Transform>(Child<BridgePiece>(bridge, "Piece" + i, new Vector3(i, 0f, 0f)), "BridgeTile");
            return bridge;
        }

        // How many of its pieces stand raised (the tile turned a quarter about x).
        static int Raised(Bridge bridge)
        {
            // An unturned tile's up is (0,1,0), giving y 1; turned 90° about x it becomes
            // (0,0,±1), giving y 0, under the 0.01 limit.
            return Array.FindAll(bridge.GetComponentsInChildren<BridgePiece>(), p => (p.transform.Find("BridgeTile").localRotation * Vector3.up).y < 0.01f).Length;
        }

        [Fact]
        public void EqualizeMinigameFinishesWhenItsMetersMatchAndResetsOnOverpressure()
        {
            var game = default(EqualizeMinigameTwoColumns);
            BlastDoor door = null;
            var buttons = new PushButton[2];
            Scene(() =>
            {
                game = Thing<EqualizeMinigameTwoColumns>("Equalize", Vector3.zero);
                for (int i = 1; i <= 2; i++)
                    Child<MeshRenderer>(Child<ProgressMeter>(game, "ProgressMeter" + i), "Empty");
                game.gameObject.AddComponent<ManualTrigger>().Targets = new Triggerable[] { door = Door() };
                // Each button's ManualTrigger targets the game with its own TriggerState, 0 or 1,
                // and the game's InputSources are set to the two buttons.
                for (int i = 0; i < 2; i++)
                    (buttons[i] = Device<PushButton>(Vector3.zero, game)).GetComponent<ManualTrigger>().TriggerState = i;
                Set(game, "InputSources", buttons);
            });
            var finished = Watch<MinigameFinishedEvent>();
            var meters = game.GetComponentsInChildren<ProgressMeter>();

            // Two presses of button 0 are expected to leave the meters at 3 and 2. Presses 0, 1, 0
            // then finish the game: its trigger opens the door, and both buttons and the game end
            // up disabled.
            buttons[0].DoAction();
            buttons[0].DoAction();
            Host.Step();
            Assert.Equal(new[] { 3, 2 }, Array.ConvertAll(meters, m => m.Value));
            foreach (int pressed in new[] { 0, 1, 0 })
                buttons[pressed].DoAction();
            Host.Run(1f);
            // Watch gathered exactly one MinigameFinishedEvent, sent by the game.
            Assert.Equal(new object[] { game }, finished);
            Assert.True(door.IsOpen);
            Assert.False(buttons[0].IsEnabled || buttons[1].IsEnabled || game.TriggerEnabled);
        }

        [Fact]
        public void ThreeMeterEqualizeResetsAllItsMetersWhenOneOverflows()
        {
            EqualizeMinigame game = null;
            var meters = new ProgressMeter[3];
            // The meters are made first, so they are awake when the game sets them in its own Awake.
            Scene(() =>
            {
                for (int i = 0; i < 3; i++)
                    Child<MeshRenderer>(meters[i] = Thing<ProgressMeter>("ProgressMeter" + (i + 1), Vector3.zero), "Empty");
                game = Thing<EqualizeMinigame>("Equalize", Vector3.zero);
                Array.ForEach(meters, m => m.transform.SetParent(game.transform));
            });
            // Every meter targets 6. After three Trigger(0) calls the meters are expected at 2, 5
            // and 3, the result of one overflowing and all being reset.
            Array.ForEach(meters, m => m.SetTargetValue(6));
            for (int i = 0; i < 3; i++)
                game.Trigger(0);
            Assert.Equal(new[] { 2, 5, 3 }, Array.ConvertAll(meters, m => m.Value));
        }

        [Fact]
        public void PowerUpHackedFromItsButtonResetsOnOverloadAndFinishesWhenAllBreakersAreOn()
        {
            PowerUp powerUp = null;
            PushButtonHacking console = null;
            BlastDoor door = null;
            Level(() =>
            {
                powerUp = Thing<PowerUp>("PowerUp", new Vector3(3f, 2f, 1.5f));
                // Per breaker, a current and a peak multiplier: 0.2×2, 0.2×2 and 0.3×1.5.
                powerUp.Currents = new[] { 0.2f, 0.2f, 0.3f };
                powerUp.PeakMultipliers = new[] { 2f, 2f, 1.5f };
                Child<Transform>(powerUp, "AmperMeterArrow");
                Child<Transform>(powerUp, "PowerUpBoxDoor");
                for (int i = 0; i < 3; i++)
                {
                    // The breakers stand 1.2 apart along x, each with a Switch, an rcd with a
                    // renderer, and its own tap target.
                    var breaker = Child<PowerUpSwitch>(powerUp, "Breaker" + i, new Vector3(1.2f * (i - 1), 0f, 0f));
                    Child<ActiveObject>(breaker, "Switch");
                    Child<ActiveObject>(breaker, "rcd").gameObject.AddComponent<MeshRenderer>();
                    Button(breaker);
                }
                (powerUp.Trigger = Thing<ManualTrigger>("PowerUpTrigger", Vector3.zero)).Targets = new Triggerable[] { door = Door() };
                console = Device<PushButtonHacking>(new Vector3(3f, 0f, 0.5f));
                // The console's trigger reaches the power-up through the hacking proxy, so tapping
                // the console starts the hack.
                var proxy = console.gameObject.AddComponent<TriggerableHackingProxy>();
                proxy.Targets = new Hackable[] { powerUp };
                console.GetComponent<ManualTrigger>().Targets = new Triggerable[] { proxy };
            });
            var finished = Watch<MinigameFinishedEvent>();
            var breakers = powerUp.GetComponentsInChildren<PowerUpSwitch>();
            TapOn(console);
            Host.Run(5f);
            // 5 s after the tap the power-up holds GameManager's captured input.
            Assert.Same(powerUp, GameManager.Instance.GetCapturedInput());

            // All three switched on at once: within 1 s all are expected off again.
            foreach (var breaker in breakers)
                TapOn(breaker);
            Host.Run(1f);
            Assert.False(breakers[0].IsOn || breakers[1].IsOn || breakers[2].IsOn);
            Host.Run(2f);
            // Breakers 0 and 1 are switched on, then breaker 2 follows 2.5 s later.
            TapOn(breakers[0]);
            TapOn(breakers[1]);
            Host.Run(2.5f);
            TapOn(breakers[2]);
            Host.Run(0.5f);
            // Half a second after the last breaker nothing has finished yet. Two more seconds
            // bring one MinigameFinishedEvent from the power-up, start the door opening through
            // its trigger, and release the captured input.
            Assert.Empty(finished);
            Host.Run(2f);
            Assert.Equal(new object[] { powerUp }, finished);
            Assert.True(door.IsOpening || door.IsOpen);
            Assert.Null(GameManager.Instance.GetCapturedInput());
        }

        [Fact]
        public void MagneticCraneFinishesWhenTheGoalSetterSlotIsFilled()
        {
            MagneticCrane crane = null;
            PickableObject crate = null;
            ManualTrigger goal = null;
            var proxy = default(TriggerableHackingProxy);
            var slots = new GameObject[3];
            Level(() =>
            {
                crane = Thing<MagneticCrane>("Crane", new Vector3(0f, 0f, 2f));
                // MovementX starts above slot 0's x of -3 and is turned 90° about z; MovementY
                // hangs from it on a kinematic body with a fixed joint and a cable.
                var x = Child<Transform>(crane, "MovementX", new Vector3(-3f, 0f, 0f));
                x.localRotation = Quaternion.Euler(0f, 0f, 90f);
                var y = Child<Transform>(x, "MovementY", new Vector3(0.68f, 0f, 0f));
                y.gameObject.AddComponent<Rigidbody>().isKinematic = true;
                y.gameObject.AddComponent<FixedJoint>();
                Child<Transform>(y, "Cable");
                for (int i = 0; i < 3; i++)
                    Button((slots[i] = Child<Transform>(crane, "Slot" + i, new Vector3(3f * (i - 1), 3.5f, 0f)).gameObject).transform);
                crate = Thing<PickableObject>("Crate", new Vector3(-3f, 0f, 2f));
                crate.gameObject.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
                Box(crate, new Vector3(0f, 1f, 0f), new Vector3(1.8f, 2f, 1.8f), false);
                Set(crate, "kinematicAfterFall", false);
                Child<ActiveObject>(crate, "Light");
                Button(crate);
                Set(crane, "movementX", x);
                Set(crane, "movementY", y);
                Set(crane, "validPositions", slots);
                Set(crane, "pickables", new[] { crate });
                // The crane's own goal is slot 1, but the goal setter asks for slot 2.
                Set(crane, "positionsToFill", new[] { 1 });
                Set(crane, "positionsToEmpty", new int[0]);
                Set(crane, "awardMinigame", true);
                proxy = Thing<TriggerableHackingProxy>("Console", Vector3.zero);
                proxy.Targets = new Hackable[] { crane };
                var setter = Thing<CraneGoalSetter>("GoalSetter", Vector3.zero);
                Set(setter, "crane", crane);
                Set(setter, "positionsToFill", new[] { 2 });
                Set(setter, "positionsToEmpty", new int[0]);
                (goal = setter.gameObject.AddComponent<ManualTrigger>()).Targets = new Triggerable[] { setter };
            });
            var finished = Watch<MinigameFinishedEvent>();
            var hacked = Watch<HackingFinished>();
            // The setter is fired before the hack starts, so the crane's goal is slot 2 by the
            // time moves are made.
            goal.DoTrigger();
            proxy.Trigger(0);
            Host.Step();
            // One move: tap the crate to pick it up, tap the slot to carry it there, tap the crate
            // to drop it, each with time to finish.
            Action<Component> move = slot => { TapOn(crate); Host.Run(2f); TapOn(slot); Host.Run(2f); TapOn(crate); Host.Run(1.5f); };

            move(slots[1].transform);
            Assert.Equal(1, crate.GetPosition(crane));
            Assert.Equal(0f, crate.transform.position.y, 1);
            // The crate sits in slot 1 on the floor at y 0, yet slot 1 no longer completes the
            // goal, so nothing has finished.
            Assert.Empty(finished);
            move(slots[2].transform);
            Assert.Equal(2, crate.GetPosition(crane));
            // In slot 2 the crane finishes at once, and HackingFinished follows within a second.
            Assert.Equal(new object[] { crane }, finished);
            Host.Run(1f);
            Assert.Equal(new object[] { crane }, hacked);
        }

        [Fact]
        public void LiftControlTapTakesTheLiftToItsNextFloorAndBack()
        {
            Lift lift = null;
            LiftControl control = null;
            Level(() =>
            {
                // Gravity on here, unlike Level's default, so Sellerio stands on the lift platform
                // and rides it.
                sellerio.GetComponent<Rigidbody>().useGravity = true;
                lift = Thing<Lift>("Lift", new Vector3(2f, 0f, 0f));
                lift.AutoRun = false;
                lift.AudioLiftMovemet = lift.gameObject.AddComponent<AudioSource>();
                lift.AudioCageMovement = lift.gameObject.AddComponent<AudioSource>();
                foreach (var part in new[] { "Cage1", "Cage2", "Wheel1", "Wheel2", "Wheel3", "PathBlocker0", "PathBlocker1" })
                    Child<Transform>(lift, part);
                Child<ActiveObject>(lift, "Light");
                // The platform is a 2×0.5×2 box whose top is at the lift's origin, level with the
                // floor top at y 0.
                var platform = Child<BoxCollider>(lift, "Platform", new Vector3(0f, -0.25f, 0f));
                platform.size = new Vector3(2f, 0.5f, 2f);
                var floor = lift.gameObject.AddComponent<DynamicPathFinderObject>();
                floor.LeftBottomOffset = floor.RightBottomOffset = -0.5f;
                floor.LeftTopOffset = floor.RightTopOffset = 0f;
                // Waypoints are Bottom at y 0 and Top at y 4 above the lift's x of 2; AutoRun
                // false keeps the lift still until the control is tapped.
                lift.Waypoints = new[] { Thing<Transform>("Bottom", new Vector3(2f, 0f, 0f)), Thing<Transform>("Top", new Vector3(2f, 4f, 0f)) };
                control = Child<LiftControl>(lift, "Control", new Vector3(0.3f, 0f, 0.5f));
                Button(control);
            });
            TapOn(control);
            Host.Run(8f);
            // Each tap moves the lift to the other floor within 8 s, and Sellerio, standing on it,
            // ends at the same height.
            Assert.Equal(4f, lift.transform.position.y, 2);
            Assert.Equal(4f, sellerio.transform.position.y, 1);
            TapOn(control);
            Host.Run(8f);
            Assert.Equal(0f, lift.transform.position.y, 2);
            Assert.Equal(0f, sellerio.transform.position.y, 1);
        }

        [Fact]
        public void CapsuleLiftTakesSellerioToTheFloorChosen()
        {
            CapsuleLift capsule = null;
            FloorSelectorHexa selector = null;
            Level(() =>
            {
                sellerio.GetComponent<Rigidbody>().useGravity = true;
                capsule = Thing<CapsuleLift>("Capsule", new Vector3(3f, 0f, 0.3f));
                // Waypoint 0 is Upper at y 4 and waypoint 1 is Lower at the capsule's start.
                capsule.Waypoints = new[] { Thing<Transform>("Upper", new Vector3(3f, 4f, 0.3f)), Thing<Transform>("Lower", capsule.transform.position) };
                capsule.audioLiftDoor = capsule.gameObject.AddComponent<AudioSource>();
                (capsule.audioLiftStop = capsule.gameObject.AddComponent<AudioSource>()).clip = AudioClip.Create("LiftStop", 44100 * 3, 1, 44100, false);
                Child<Transform>(capsule, "Door");
                Child<BoxCollider>(capsule, "Platform", new Vector3(0f, -0.25f, 0f)).size = new Vector3(1.6f, 0.5f, 1.6f);
                var sensor = Child<TriggerHelper>(capsule, "Sensor", new Vector3(0f, 1f, 0f));
                Box(sensor, Vector3.zero, new Vector3(1.5f, 2f, 1.5f), true);
                Set(capsule, "sellerioSensor", sensor);
                Set(capsule, "_guiButtonObject", Button(capsule));
                selector = Child<FloorSelectorHexa>(capsule, "FloorSelector", new Vector3(1f, 1.5f, -0.5f));
                // Only the first two floors are active.
                selector.ActiveFloors = new[] { true, true, false, false, false };
                string[] names = { "ButtonUp", "ButtonLeave", "ButtonDown" }, faces = { "FaceUp", "ButtonFace", "FaceDown" };
                for (int i = 0; i < 3; i++)
                {
                    // Buttons Up, Leave and Down stand 1.1 apart from top to bottom, each with its
                    // own face renderer.
                    var button = Button<GUIButtonNumbered>(Child<Transform>(selector, names[i], new Vector3(0f, 1.1f * (1 - i), 0f)));
                    button.ButtonAudio = button.gameObject.AddComponent<AudioSource>();
                    Child<MeshRenderer>(selector, faces[i]);
                }
            });
            TapOn(capsule);
            Host.Run(4f);
            Assert.True(sellerio.CurrentState is SellerioCapsuleLift && selector.gameObject.activeSelf);
            // Tapping the capsule puts Sellerio in SellerioCapsuleLift and shows the selector,
            // with the capsule on floor index 1.
            Assert.Equal(1, selector.CurrentFloorIndex);

            float stopSoundAtArrival = -1f;
            capsule.MoveFinished += delegate { stopSoundAtArrival = capsule.audioLiftStop.time; };
            TapOn(selector.transform.Find("ButtonUp"));
            Host.Run(3f);
            // The stop sound is expected to be 0.5–0.7 s into its clip when MoveFinished fires, so
            // it starts that long before arrival. The capsule and Sellerio end at y 4, on waypoint
            // 0.
            Assert.InRange(stopSoundAtArrival, 0.5f, 0.7f);
            Assert.Equal(4f, capsule.transform.position.y, 2);
            Assert.Equal(4f, sellerio.transform.position.y, 1);
            Assert.Equal(0, capsule.CurrentWaypoint);

            TapOn(selector.transform.Find("ButtonLeave"));
            Host.Run(2f);
            // Leave takes Sellerio out of the capsule state and hides the selector.
            Assert.False(sellerio.CurrentState is SellerioCapsuleLift || selector.gameObject.activeSelf);
        }

        /// <summary>
        /// Registers a handler for T that appends each event's sender in firing order; the returned
        /// list fills as events arrive after the call.
        /// </summary>
        static List<object> Watch<T>() where T : BaseEvent
        {
            var senders = new List<object>();
            EventManager.Register<T>(e => senders.Add(e.Sender));
            return senders;
        }

        void Level(Action build)
        {
            // Layer 8, named GUI3 here, is the layer Button puts tap targets on.
            Host.SetLayer(8, "GUI3");
            Host.RegisterScene(2, "Ep1-Lvl01", () =>
            {
                // LevelManagers' returned camera is the one TapOn projects through.
                camera = LevelManagers();
                // The floor is 24 by 8 centred at x 8, with its top at y 0.
                Thing<BoxCollider>("Floor", new Vector3(8f, -0.5f, 0f)).size = new Vector3(24f, 1f, 8f);
                sellerio = Thing<Sellerio>("Sellerio", Vector3.zero);
                sellerio.gameObject.AddComponent<CharacterRotation>();
                sellerio.gameObject.AddComponent<MovedByBelt>();
                var body = sellerio.gameObject.AddComponent<Rigidbody>();
                // Gravity starts off, so Sellerio stays put; the lift tests turn it on.
                body.useGravity = false;
                body.constraints = RigidbodyConstraints.FreezeRotation;
                // Capsule centred 0.55 up with height 1.1, so its bottom touches the floor at y 0.
                sellerio.mainCollider = Child<CapsuleCollider>(sellerio, "Collider", new Vector3(0f, 0.55f, 0f));
                sellerio.mainCollider.radius = 0.25f;
                sellerio.mainCollider.height = 1.1f;
                Child<Animator>(sellerio, "Model").gameObject.AddComponent<SellerioEventsReceiver>();
                var sensor = sellerio.gameObject.AddComponent<ActionSensor>();
                sensor.Trigger = Child<TriggerHelper>(sellerio, "ActionSensor", new Vector3(0f, 0.5f, 0f));
                Box(sensor.Trigger, Vector3.zero, Vector3.one, true);
                build();
            });
            // The 0.5 s run lets every component start before the test acts.
            Host.LoadScene(2);
            Host.Run(0.5f);
        }

        // A scene without the game's managers, for devices that need none.
        static void Scene(Action build)
        {
            Host.RegisterScene(2, "Ep1-Lvl01", build);
            Host.LoadScene(2);
            // One frame after loading is enough, since these tests drive devices directly in code.
            Host.Step();
        }

        void TapOn(Component c)
        {
            // Projects the first GUIButtonObject under c to screen space through Level's camera
            // and taps there; the 0.05 s run lets the tap be handled before the next one.
            Vector3 p = camera.WorldToScreenPoint(c.GetComponentInChildren<GUIButtonObject>().transform.position);
            Host.Tap(p.x, p.y);
            Host.Run(0.05f);
        }

        // The tap target of a device: a GUI3-layer trigger box on a kinematic body.
        static T Button<T>(Component owner, string name = "Button") where T : GUIButtonObject
        {
            // A unit box at (0,0.5,-0.5) under its owner, on layer 8.
            var button = Child<T>(owner, name, new Vector3(0f, 0.5f, -0.5f));
            button.gameObject.layer = 8;
            button.GetComponent<Rigidbody>().isKinematic = true;
            Box(button, Vector3.zero, Vector3.one, true);
            return button;
        }

        static GUIButtonObject Button(Component owner) { return Button<GUIButtonObject>(owner); }

        // A device the player uses (lever, push button): its trigger on those targets, its light and tap target.
        static T Device<T>(Vector3 position, params Triggerable[] targets) where T : Component
        {
            // Named after its type; the ManualTrigger carries the targets, so tapping the device
            // fires them.
            var device = Thing<T>(typeof(T).Name, position);
            device.gameObject.AddComponent<ManualTrigger>().Targets = targets;
            Child<ActiveObject>(device, "Light");
            Button(device);
            return device;
        }

        static BlastDoor Door()
        {
            // At x 8 with a Door child.
            var door = Thing<BlastDoor>("BlastDoor", new Vector3(8f, 0f, 0f));
            Child<Transform>(door, "Door");
            return door;
        }

        static T Thing<T>(string name, Vector3 position) where T : Component
        {
            var g = new GameObject(name);
            g.transform.position = position;
            // Returns a T already on the new object, such as the Transform every GameObject has,
            // so Thing<Transform> works, and adds T otherwise.
            return g.GetComponent<T>() ?? g.AddComponent<T>();
        }
    }
}
