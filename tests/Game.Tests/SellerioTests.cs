/*
 * Builds a small level in code and checks how Sellerio responds to taps, swipes, pinches, keys,
 * remote axes and level objects. Each test calls Level with an optional builder for its own
 * objects. Level registers that builder as scene 2, loads it and runs half a second, and the
 * builder stores the new Sellerio and camera in the fields that the helpers read. TapAt and Swipe
 * turn world points into screen input through that camera, so they only work after Level. Device
 * and GuiButton assemble tappable action objects whose trigger switches on a lamp the test can
 * check. The save and load tests rely on the builder running again on reload, so they look objects
 * up afresh.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts.Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // What Sellerio does in a small level (index 2) run by the game's GameManager: taps and swipes go Host -> Gestures ->
    // GameManager.HandleInput -> Sellerio, keys through the InControl keyboard profile.
    public class SellerioTests : SceneTest
    {
        /// <summary>
        /// Set by the level builder on every build of scene 2, so after a load it points at the
        /// rebuilt Sellerio.
        /// </summary>
        Sellerio sellerio;
        /// <summary>
        /// Camera returned by LevelManagers; TapAt and Swipe project world points through it, so
        /// any view change shifts where taps land.
        /// </summary>
        Camera camera;

        [Fact]
        public void TapWalksSellerioAlongThePathToThePointOrUpToADoor()
        {
            // The door sits at x = 5 on Sellerio's path from the origin.
            Level(() => new GameObject("Door").AddComponent<DynamicPathFinderObject>().transform.position = new Vector3(5f, 0f, 0f));
            // A tap beyond the door at x = 8 is expected to stop Sellerio one metre short of it,
            // at x = 4, within three seconds.
            TapAt(new Vector3(8f, 0f, 0f));
            Host.Run(3f);
            Assert.IsType<SellerioIdle>(sellerio.CurrentState);
            Assert.Equal(4f, sellerio.transform.position.x, 1);

            // A tap back at x = 1 lies on the near side of the door, so he is expected to reach
            // the point itself.
            TapAt(new Vector3(1f, 0f, 0f));
            Host.Run(2.5f);
            Assert.IsType<SellerioIdle>(sellerio.CurrentState);
            Assert.Equal(1f, sellerio.transform.position.x, 1);
        }

        [Fact]
        public void GamepadOrRemoteRightWalksSellerioRightUntilReleased()
        {
            Level(null);
            // Holding D for one second and then releasing leaves Sellerio between 1.5 and 2.5 m
            // from the origin, which bounds his walking speed to roughly 2 m/s.
            Host.KeyDown(KeyCode.D);
            Host.Run(1f);
            Assert.IsType<SellerioMove>(sellerio.CurrentState);
            Host.KeyUp(KeyCode.D);
            Host.Run(1f);
            Assert.IsType<SellerioIdle>(sellerio.CurrentState);
            Assert.InRange(sellerio.transform.position.x, 1.5f, 2.5f);

            // Naming a joystick is expected to switch GameManager's control profile to
            // RemoteProfile, whose right input comes from analog axis 4.
            Host.SetJoysticks("Amazon Fire TV Remote");
            Host.SetAxis("joystick 1 analog 4", 1f);
            Host.Run(1f);
            Assert.IsType<RemoteProfile>(GameManager.Instance.Controls);
            Assert.IsType<SellerioMove>(sellerio.CurrentState);
            Host.SetAxis("joystick 1 analog 4", 0f);
            Host.Run(1f);
            Assert.IsType<SellerioIdle>(sellerio.CurrentState);
            // A second second of walking adds about the same 2 m, landing between 3.5 and 4.5.
            Assert.InRange(sellerio.transform.position.x, 3.5f, 4.5f);
        }

        [Fact]
        public void MoveKeysWalkABodyAtItsMoveSpeed()
        {
            SellerioMoveKeys keys = null;
            Level(() =>
            {
                keys = new GameObject("Keys").AddComponent<SellerioMoveKeys>();
                // Placed at z = 2, away from Sellerio at the origin; the box is a solid collider
                // and gravity is off, so only the input moves it.
                keys.transform.position = new Vector3(0f, 0f, 2f);
                keys.gameObject.AddComponent<Rigidbody>().useGravity = false;
                Box(keys, new Vector3(0f, 0.5f, 0f), Vector3.one, false);
            });
            Host.SetAxis("Horizontal", 1f);
            Host.Run(1f);
            // One second at full Horizontal input should cover 4.5 to 5.1 m, meaning a move speed
            // near 5 m/s.
            Assert.InRange(keys.transform.position.x, 4.5f, 5.1f);
        }

        [Fact]
        public void PinchOnlyZoomsTheCamera()
        {
            Level(null);
            // Two fingers 200 px apart are held for one frame before moving, so the pinch starts
            // from that distance.
            Host.TouchDown(0, 300, 240);
            Host.TouchDown(1, 500, 240);
            Host.Step();
            // Each finger moves 50 px outward, giving 300 px apart: 300 / 200 = 1.5, the zoom
            // expected below.
            Host.TouchMove(0, 250, 240);
            Host.TouchMove(1, 550, 240);
            Host.Run(0.1f);
            Assert.Equal(1.5f, camera.GetComponent<SpringCamera>().Zoom, 2);
            Host.TouchUp(0, 250, 240);
            Host.TouchUp(1, 550, 240);
            // After both fingers lift, Sellerio must still be idle at the origin, so neither touch
            // counted as a tap.
            Host.Run(1f);
            Assert.IsType<SellerioIdle>(sellerio.CurrentState);
            Assert.Equal(0f, sellerio.transform.position.x, 1);
        }

        [Fact]
        public void SwipeUpJumpsSellerioOverAJumpObstacle()
        {
            Level(() =>
            {
                var pipe = new GameObject("Pipe");
                // The pipe is 0.3 m tall, centred at 0.15 so it rests on the floor top at y = 0,
                // and stands between Sellerio and the walk target.
                pipe.transform.position = new Vector3(1.3f, 0.15f, 0f);
                Box(pipe, Vector3.zero, new Vector3(0.2f, 0.3f, 1f), false);
                pipe.AddComponent<Rigidbody>().isKinematic = true;
                var zone = Child<TriggerHelper>(pipe, "Zone");
                Box(zone.gameObject, Vector3.zero, new Vector3(1f, 1f, 1f), true);
                // The JumpObstacle gets its trigger zone through the private field, written by
                // Set.
                Set(pipe.AddComponent<JumpObstacle>(), "triggerHelper", zone);
            });
            // Sellerio is sent towards x = 4 first; after 0.2 s, while he is walking, an upward
            // swipe away from him is made.
            TapAt(new Vector3(4f, 0f, 0f));
            Host.Run(0.2f);
            Swipe(new Vector3(6f, 0f, 0f), new Vector2(0f, 100f));
            Host.Run(3f);
            // He is expected to clear the pipe and finish on the floor at the tapped x, not stuck
            // against the pipe or left in the air.
            Assert.Equal(4f, sellerio.transform.position.x, 1);
            Assert.Equal(0f, sellerio.transform.position.y, 1);
        }

        [Fact]
        public void SwipesCrouchAndJumpOnlyWhenControlFlagsAllowIt()
        {
            Level(null);
            // With only Movement allowed, a downward swipe must leave StealthMode off.
            sellerio.Controllable = Sellerio.ControlFlags.Movement;
            Swipe(sellerio.transform.position, new Vector2(0f, -100f));
            Assert.False(sellerio.StealthMode);

            sellerio.Controllable |= Sellerio.ControlFlags.Stealth;
            Swipe(sellerio.transform.position, new Vector2(0f, -100f));
            Assert.True(sellerio.StealthMode);
            // Entering stealth also switches CurrentSpeed to StealthSpeed.
            Assert.Equal(sellerio.StealthSpeed, sellerio.CurrentSpeed);
            // The ceiling slab sits at y = 1.3, the height of Sellerio's low ceiling checker, so
            // the checker overlaps it.
            var ceiling = Box(new GameObject("Ceiling"), new Vector3(0f, 1.3f, 0f), new Vector3(1f, 0.2f, 1f), false);
            Host.Step();
            // Space is pressed and released under the ceiling, and stealth is expected to stay on.
            Host.KeyDown(KeyCode.Space);
            Host.Step();
            Host.KeyUp(KeyCode.Space);
            Assert.True(sellerio.StealthMode);
            // Object.Destroy takes effect at the end of the frame, so the run lets the ceiling
            // disappear before the upward swipe.
            UnityEngine.Object.Destroy(ceiling.gameObject);
            Host.Run(0.1f);
            Swipe(sellerio.transform.position, new Vector2(0f, 100f));
            Assert.False(sellerio.StealthMode);
            // The first upward swipe only ends stealth; a second one still must not jump until
            // jumping is enabled below.
            Swipe(sellerio.transform.position, new Vector2(0f, 100f));
            Assert.False(sellerio.AnimJump);

            // Triggering EnableSellerioJumping is what permits the swipe-up jump checked next.
            new GameObject("Jumping").AddComponent<EnableSellerioJumping>().Trigger(1);
            Swipe(sellerio.transform.position, new Vector2(0f, 100f));
            Assert.True(sellerio.AnimJump);
        }

        [Fact]
        public void TappingAButtonLeverWallSwitchOrWoblingWalksSellerioThereAndUsesIt()
        {
            var lamps = new List<GameObject>();
            GameAction[] devices = null;
            Collectible wobling = null;
            Level(() =>
            {
                var lever = Device<Lever>(new Vector3(5f, 0f, 0.5f), lamps);
                // The Lever gets its AudioSource and a child named Lever_0; the WallSwitch below
                // gets Switch_0 in the same way.
                lever.LeverAudio = lever.gameObject.AddComponent<AudioSource>();
                Child<Transform>(lever.gameObject, "Lever_0");
                var wall = Device<WallSwitch>(new Vector3(8f, 0f, -0.5f), lamps);
                wall.WallSwitchAudio = wall.gameObject.AddComponent<AudioSource>();
                Child<Transform>(wall.gameObject, "Switch_0");
                // The bonus passes null, so it gets no lamp and only three lamps are checked at
                // the end.
                var bonus = Device<WoblingBonus>(new Vector3(11f, 0f, 1f), null);
                bonus.gameObject.AddComponent<CharacterMovement>();
                bonus.gameObject.AddComponent<CharacterRotation>();
                bonus.gameObject.AddComponent<Rigidbody>().useGravity = false;
                Box(Child<Transform>(bonus.gameObject, "Body", new Vector3(0f, 0.3f, 0f)).gameObject, Vector3.zero, new Vector3(0.5f, 0.6f, 0.5f), false);
                bonus.WoblingBonusAudio = bonus.gameObject.AddComponent<AudioSource>();
                // The one waypoint at z = 3 is written into ScriptedMovement's private Waypoints
                // field.
                Set(bonus.gameObject.AddComponent<ScriptedMovement>(), "Waypoints", new[] { new Vector3(11f, 0f, 3f) });
                Set(wobling = bonus.gameObject.AddComponent<Collectible>(), "collectibleId", "Wobling");
                // The PushButton is created last but listed first, so the taps visit x = 2, 5, 8
                // and 11 in walking order.
                devices = new GameAction[] { Device<PushButton>(new Vector3(2f, 0f, 0.5f), lamps), lever, wall, bonus };
            });
            foreach (var device in devices)
            {
                // Each tap hits the device's Button child; 4.5 s per device covers the walk of up
                // to 3 m plus using it.
                TapAt(device.transform.Find("Button").position);
                Host.Run(4.5f);
                Assert.IsType<SellerioIdle>(sellerio.CurrentState);
                // Sellerio must end idle at the device's x, which shows he walked there and not
                // only towards the tapped point.
                Assert.Equal(device.transform.position.x, sellerio.transform.position.x, 1);
            }
            Assert.All(lamps, lamp => Assert.True(lamp.activeSelf));
            // Using the WoblingBonus marks its Collectible, registered as Wobling, as collected.
            Assert.True(wobling.IsCollected);
        }

        [Fact]
        public void ATapDuringTheApproachCancelsTheAction()
        {
            var lamps = new List<GameObject>();
            PushButton button = null;
            Level(() => button = Device<PushButton>(new Vector3(4f, 0f, 0.5f), lamps));
            TapAt(button.transform.Find("Button").position);
            Host.Run(1f);
            // After one second of walking towards the button at x = 4, a tap at x = -2 replaces
            // the approach.
            TapAt(new Vector3(-2f, 0f, 0f));
            Host.Run(5f);
            Assert.IsType<SellerioIdle>(sellerio.CurrentState);
            Assert.InRange(sellerio.transform.position.x, -2.1f, -1.9f);
            // The button was never reached, so its lamp stays off.
            Assert.False(lamps[0].activeSelf);
        }

        [Fact]
        public void GamepadActionUsesTheButtonInFrontOfSellerio()
        {
            var lamps = new List<GameObject>();
            // The button is 1.5 m ahead on z at Sellerio's own x, so pressing E uses it without a
            // tap or walk.
            Level(() => Device<PushButton>(new Vector3(0f, 0f, 1.5f), lamps));
            Host.KeyDown(KeyCode.E);
            Host.Step();
            Host.KeyUp(KeyCode.E);
            Host.Run(3f);
            Assert.True(lamps[0].activeSelf);
        }

        [Fact]
        public void AButtonUnpoweredInASavedGameStaysUnusableAfterLoading()
        {
            var lamps = new List<GameObject>();
            Level(() =>
            {
                var button = Device<PushButton>(new Vector3(2f, 0f, 0.5f), lamps);
                // The button starts unpowered, and both it and Sellerio carry StoreInformation so
                // their state is saved.
                button.PoweredFromStart = false;
                button.gameObject.AddComponent<StoreInformation>();
                sellerio.gameObject.AddComponent<StoreInformation>();
            });
            // Save and load rebuild the level, running the builder a second time and adding a
            // second lamp to the list.
            GameManager.Instance.SaveGame();
            GameManager.Instance.LoadSavedGame();
            Host.Run(0.5f);
            // The button is looked up again because the earlier object belongs to the level that
            // was replaced.
            TapAt(UnityEngine.Object.FindObjectOfType<PushButton>().transform.Find("Button").position);
            Host.Run(4.5f);
            // lamps[1] is the lamp of the rebuilt button; it must stay off because the button is
            // still unpowered.
            Assert.False(lamps[1].activeSelf);
        }

        [Fact]
        public void AnObjectWithoutAnActionLeavingTheActionSensorIsIgnored()
        {
            Level(null);
            // The crate has no GameAction; reporting it as leaving the sensor must leave
            // CurrentAction null.
            sellerio.GetComponent<Sensors>().OnUndetected(sellerio.GetComponent<ActionSensor>(), new GameObject("Crate"));
            Assert.Null(sellerio.CurrentAction);
        }

        [Fact]
        public void TappingAHidingSpotHidesSellerioAndATapElsewhereUnhidesHim()
        {
            HideAction hide = null;
            Level(() =>
            {
                hide = new GameObject("Hide").AddComponent<HideAction>();
                // The spot's path leads from the floor at z = 0 to z = 1, and ChangeSellerioState
                // is turned off for it.
                var spot = Child<ScriptedMovement>(hide.gameObject, "Spot", new Vector3(3f, 0f, 1f));
                Set(spot, "Waypoints", new[] { new Vector3(3f, 0f, 0f), new Vector3(3f, 0f, 1f) });
                Set(spot, "ChangeSellerioState", false);
                spot.gameObject.AddComponent<HidingSpot>();
                Child<Transform>(spot.gameObject, "QuadMarker");
                GuiButton<GUIButtonObject>(spot.gameObject);
                // The ledge has a path and marker but no HidingSpot or button, so it cannot be
                // tapped.
                var ledge = Child<ScriptedMovement>(hide.gameObject, "Ledge", new Vector3(-3f, 0f, 1f));
                Set(ledge, "Waypoints", new[] { new Vector3(-3f, 0f, 0f), new Vector3(-3f, 0f, 1f) });
                Child<Transform>(ledge.gameObject, "QuadMarker");
            });
            TapAt(hide.transform.Find("Spot/Button").position);
            Host.Run(4f);
            Assert.IsType<SellerioHide>(sellerio.CurrentState);
            // Hiding is expected to take him along the spot's path to z = 1 and switch on stealth.
            Assert.Equal(1f, sellerio.transform.position.z, 1);
            Assert.True(sellerio.StealthMode);

            // A tap at the origin is expected to unhide him and walk him back, ending idle at x =
            // 0 with stealth off.
            TapAt(new Vector3(0f, 0f, 0f));
            Host.Run(4f);
            Assert.IsType<SellerioIdle>(sellerio.CurrentState);
            Assert.Equal(0f, sellerio.transform.position.x, 1);
            Assert.False(sellerio.StealthMode);

            // Disabling the HideAction is expected to deactivate the spot's tap button.
            hide.IsEnabled = false;
            Assert.False(hide.transform.Find("Spot/Button").gameObject.activeSelf);
        }

        [Fact]
        public void ALoadedGameShowsTheMarkerOfTheHidingSpotSellerioIsHeadingFor()
        {
            Level(() =>
            {
                var hide = new GameObject("Hide").AddComponent<HideAction>();
                hide.gameObject.AddComponent<StoreInformation>();
                sellerio.gameObject.AddComponent<StoreInformation>();
                foreach (var x in new[] { 3f, 6f })
                {
                    // Two spots, named Spot3 and Spot6, each with a path from the floor to z = 1,
                    // a marker and a button.
                    var spot = Child<ScriptedMovement>(hide.gameObject, "Spot" + x, new Vector3(x, 0f, 1f));
                    Set(spot, "Waypoints", new[] { new Vector3(x, 0f, 0f), new Vector3(x, 0f, 1f) });
                    Child<Transform>(spot.gameObject, "QuadMarker");
                    GuiButton<GUIButtonObject>(spot.gameObject);
                }
            });
            TapAt(GameObject.Find("Hide").transform.Find("Spot6/Button").position);
            // Saving after 0.5 s catches Sellerio still walking towards Spot6.
            Host.Run(0.5f);
            GameManager.Instance.SaveGame();
            GameManager.Instance.LoadSavedGame();
            Host.Run(0.2f);
            // Looked up again because the load replaced the Hide object.
            var markers = GameObject.Find("Hide").transform;
            Assert.False(markers.Find("Spot3/QuadMarker").gameObject.activeSelf);
            // Only the marker of the spot he was heading to is expected to be shown after loading.
            Assert.True(markers.Find("Spot6/QuadMarker").gameObject.activeSelf);
        }

        [Fact]
        public void AHidingBoxHidesAndReleasesSellerioThroughItsButton()
        {
            GUIButton button = null;
            Level(() =>
            {
                var box = new GameObject("Box").AddComponent<HidingBox>();
                box.transform.position = new Vector3(3f, 0f, 1f);
                var stimulus = Child<ActionStimulus>(box.gameObject, "Stimulus", new Vector3(0f, 0.5f, -1f));
                // The stimulus sits one metre in front of the box, at world (3, 0.5, 0), as a 1 m
                // trigger cube.
                stimulus.Collider = Box(stimulus.gameObject, Vector3.zero, Vector3.one, true);
                button = GuiButton<GUIButton>(box.gameObject);
            });
            // Fakes the animator: Box true leads to BoxIdle and Box false to BoxOut, the states
            // the hide-in-box state waits for.
            Host.AnimatorTransition(sellerio.Animator, "Box", true, "BoxIdle");
            Host.AnimatorTransition(sellerio.Animator, "Box", false, "BoxOut");
            // Sellerio first walks to x = 3 in front of the box, then the box's button is tapped.
            TapAt(new Vector3(3f, 0f, 0f));
            Host.Run(2.5f);
            TapAt(button.transform.position);
            Host.Run(1f);
            Assert.IsType<SellerioHideInBox>(sellerio.CurrentState);
            Assert.True(((ISellerioStateWithInput)sellerio.CurrentState).InputEnabled);
            // Inside the box he is expected 0.75 m forward on z with input still enabled, so the
            // next tap reaches the state.
            Assert.Equal(0.75f, sellerio.transform.position.z, 1);

            // A second tap on the same button releases him back to z = 0, idle.
            TapAt(button.transform.position);
            Host.Run(2f);
            Assert.IsType<SellerioIdle>(sellerio.CurrentState);
            Assert.Equal(0f, sellerio.transform.position.z, 1);
        }

        [Fact]
        public void AFallEndsInSellerioKilledEventTwoSecondsAfterLanding()
        {
            int killed = 0;
            Level(null);
            EventManager.Register<SellerioKilledEvent>(e => killed++);
            var falling = sellerio;
            // Starting two metres above the floor, Fall is expected to switch on the ragdoll
            // within one second without raising the event.
            falling.transform.position = new Vector3(0f, 2f, 0f);
            falling.Fall();
            Host.Run(1f);
            Assert.True(falling.RagdollSwitcher.Ragdoll);
            Assert.Equal(0, killed);
            // The kill event fires exactly once by three seconds in all.
            Host.Run(2f);
            Assert.Equal(1, killed);
        }

        // The level: managers, a camera, a 24 m floor and Sellerio at the origin; `extra` adds the test's things.
        void Level(Action extra)
        {
            // Layer 8 is named GUI3 before the scene is built; GuiButton puts tap buttons on layer
            // 8.
            Host.SetLayer(8, "GUI3");
            Host.RegisterScene(2, "Ep1-Lvl01", () =>
            {
                camera = LevelManagers();
                // The floor's top is at y = 0 and it spans x from -4 to 20 and z from -4 to 4, so
                // every test position stays over it.
                Box(new GameObject("Floor"), new Vector3(8f, -0.5f, 0f), new Vector3(24f, 1f, 8f), false);

                var s = new GameObject("Sellerio");
                sellerio = s.AddComponent<Sellerio>();
                s.AddComponent<CharacterRotation>();
                s.AddComponent<MovedByBelt>();
                var body = s.AddComponent<Rigidbody>();
                // Gravity is off and rotation frozen, so only Sellerio's own movement changes his
                // position.
                body.useGravity = false;
                body.constraints = RigidbodyConstraints.FreezeRotation;
                // A 1.1 m capsule centred at 0.55 reaches from the floor to 1.1 m; the ceiling
                // checker at 1.3 sits above his head.
                sellerio.mainCollider = Child<CapsuleCollider>(s, "Collider", new Vector3(0f, 0.55f, 0f));
                sellerio.mainCollider.radius = 0.25f;
                sellerio.mainCollider.height = 1.1f;
                var model = Child<Animator>(s, "Model");
                model.gameObject.AddComponent<SellerioEventsReceiver>();
                var ragdoll = s.AddComponent<RagdollSwitcher>();
                Set(ragdoll, "Model", model.gameObject);
                // Model and DisableOnSwitch are private RagdollSwitcher fields, written by Set.
                Set(ragdoll, "DisableOnSwitch", new GameObject[0]);
                Child<ParticleSystem>(s, "BlowParticles");
                sellerio.lowCeilingChecker = Child<CollisionChecker>(s, "Ceiling", new Vector3(0f, 1.3f, 0f));
                Box(sellerio.lowCeilingChecker.gameObject, Vector3.zero, new Vector3(0.4f, 0.4f, 0.4f), true);
                var sensor = s.AddComponent<ActionSensor>();
                // The action sensor is a 1 m trigger cube at chest height around Sellerio, where
                // he finds actions near him.
                sensor.Trigger = Child<TriggerHelper>(s, "ActionSensor", new Vector3(0f, 0.5f, 0f));
                Box(sensor.Trigger.gameObject, Vector3.zero, Vector3.one, true);
                // The test's objects are added last, so they can refer to the Sellerio and camera
                // built above.
                if (extra != null)
                    extra();
            });
            Host.LoadScene(2);
            // Half a second lets the loaded level start before the test sends input.
            Host.Run(0.5f);
        }

        // An action object with its highlight and tap button; an ActionTrigger's trigger turns on a lamp added to `lamps`.
        static T Device<T>(Vector3 position, List<GameObject> lamps) where T : GameAction
        {
            var g = new GameObject(typeof(T).Name);
            g.transform.position = position;
            // The highlight child Light is an ActiveObject.
            Child<ActiveObject>(g, "Light");
            GuiButton<GUIButtonObject>(g);
            if (lamps != null)
            {
                var lamp = new GameObject("Lamp");
                // The lamp starts inactive, so an active lamp proves the device's trigger fired.
                lamp.SetActive(false);
                lamps.Add(lamp);
                var enabler = new GameObject("Enabler").AddComponent<ObjectsEnabler>();
                enabler.Objects = new[] { lamp };
                g.AddComponent<ManualTrigger>().Targets = new Triggerable[] { enabler };
            }
            // The action component is added last, after the children and the trigger.
            return g.AddComponent<T>();
        }

        // A tap target: a GUI3-layer trigger box on a kinematic body, half a metre up and in front of its owner.
        static T GuiButton<T>(GameObject owner) where T : Gui3Object
        {
            var button = Child<T>(owner, "Button", new Vector3(0f, 0.5f, -0.5f));
            // Layer 8 is the GUI3 layer named in Level.
            button.gameObject.layer = 8;
            // The button's body is kinematic, so it stays in place.
            button.GetComponent<Rigidbody>().isKinematic = true;
            Box(button.gameObject, Vector3.zero, Vector3.one, true);
            return button;
        }

        void TapAt(Vector3 world)
        {
            // Uses the camera of the current level, so it must only be called after Level has run.
            Vector3 p = camera.WorldToScreenPoint(world);
            Host.Tap(p.x, p.y);
        }

        // A finger put down on `world` and drawn `by` screen pixels over four frames.
        void Swipe(Vector3 world, Vector2 by)
        {
            Vector3 p = camera.WorldToScreenPoint(world);
            Host.TouchDown(0, p.x, p.y);
            for (int i = 1; i <= 4; i++)
            {
                Host.Step();
                // Moves the finger a quarter of `by` each frame: a 100 px swipe passes 25, 50, 75
                // and 100 px.
                Host.TouchMove(0, p.x + by.x * i / 4f, p.y + by.y * i / 4f);
            }
            Host.Step();
            Host.TouchUp(0, p.x + by.x, p.y + by.y);
            // The 0.2 s run lets the swipe take effect before the caller's assertions.
            Host.Run(0.2f);
        }
    }
}
