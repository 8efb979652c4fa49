/*
 * Tests detection and the alarm chain in small levels: SellerioDetection's rate, devices that send
 * IntruderFoundAlarmEvent, AlarmManager with its lights and a catcher, the Overseer giving orders
 * at a SuperTerminal, and the SmallSellerio helper bot. Each test builds its objects inside the
 * Level callback and keeps them in locals. It then advances time with Host, and RunUntil waits up
 * to a limit for a condition. Events gathers fired events of one type for the asserts. The Devices
 * table lets one theory build each alarm device by name, and Detection and Sight assemble the
 * sensor pieces those components are given.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Props;
using SecurityScannerScripts;
using UnityEngine;
using Xunit;
using static Game.Tests.EnemyTests;

namespace Game.Tests
{
    // Detection and the devices that raise the alarm, the alarm, the Overseer's orders, the small helper bot.
    public class DetectionTests : SceneTest
    {
        [Fact]
        public void DetectionRateRisesForASellerioInViewAndIsNilBehindAWall()
        {
            SellerioDetection detection = null; GameObject wall = null;
            Level(() =>
            {
                MakeSellerio(new Vector3(4, 0, 0));
                var guard = new GameObject("Guard");
                // Turned 90° about y, the guard's 12-unit view box runs along x from -6 to 6, so
                // Sellerio at x 4 is inside it. He is between near 1 and far 6, within the
                // countdown distance 5, and the countdown takes 2 s.
                detection = Detection(guard, new Vector3(2, 2, 12), new SellerioDetectionDistanceParameters { Enabled = true, FarDistance = 6, NearDistance = 1, UseCountdown = true, CountdownDistance = 5, CountdownTime = 2 });
                guard.transform.rotation = Quaternion.Euler(0, 90, 0);
                wall = new GameObject("Wall");
                // The wall lies between guard and Sellerio at x 2 but starts inactive; switching
                // it on later must drop the rate to 0.
                Box(wall, new Vector3(2, 1, 0), new Vector3(0.2f, 2, 2), false);
                wall.SetActive(false);
            });

            // Its owner (a catcher, an orders updater) asks for the rate every frame; the countdown runs while it asks.
            Func<float, float> rateAfter = seconds =>
            {
                // Steps one frame at a time and asks for the rate every frame, so the countdown
                // keeps running; the last call reads the rate after the wait.
                for (float t = 0; t < seconds; t += Host.FrameTime) { Host.Step(); detection.GetDetectionRate(); }
                return detection.GetDetectionRate().Rate;
            };
            // Expected trace: 0.4–0.5 after 0.1 s, 0.5–0.6 after 1.1 s, and a full 1 after 2.1 s,
            // past the 2 s countdown. Then the wall is on and the rate is 0.
            Assert.InRange(rateAfter(0.1f), 0.4f, 0.5f);
            Assert.InRange(rateAfter(1), 0.5f, 0.6f);
            Assert.Equal(1, rateAfter(1));
            wall.SetActive(true);
            Assert.Equal(0, rateAfter(0.1f));
        }

        [Theory]
        [InlineData("SearchLight")]
        [InlineData("SecurityCamera")]
        [InlineData("LaserGrid")]
        [InlineData("PatrolSpotlight")]
        public void DeviceThatSeesSellerioRaisesTheAlarm(string device)
        {
            // Every device is built at the origin next to Sellerio and must raise the alarm within
            // 3 s. The sender's type name must equal the Devices key, so each key has to match the
            // component class its builder adds.
            Level(() =>
            {
                MakeSellerio(Vector3.zero);
                Devices[device]();
            });
            var found = Events<IntruderFoundAlarmEvent>();

            Assert.True(RunUntil(() => found.Count > 0, 3));
            Assert.Equal(device, found[0].Sender.GetType().Name);
        }

        [Fact]
        public void SearchLightThatDoesNotChaseRaisesTheAlarmOnceADetection()
        {
            Level(() =>
            {
                MakeSellerio(Vector3.zero);
                // A search light that does not chase Sellerio is expected to send one alarm for
                // one detection; a further second adds no event.
                Devices["SearchLight"]().GetComponent<SearchLight>().ChaseSellerio = false;
            });
            var found = Events<IntruderFoundAlarmEvent>();

            Assert.True(RunUntil(() => found.Count > 0, 3));
            Host.Run(1);
            Assert.Single(found);
        }

        [Fact]
        public void SecurityScannerScansOnlyWhileItsGeneratorIsOn()
        {
            PowerGenerator generator = null;
            Level(() =>
            {
                MakeSellerio(Vector3.zero);
                var scanner = new GameObject("Scanner");
                var s = scanner.AddComponent<SecurityScanner>();
                // The scanner's sensor is a (1,2,1) sight box on it; InitialDelay 0 lets it scan
                // as soon as it is powered.
                s.SensorObject = Sight(scanner, new Vector3(1, 2, 1));
                s.TubeRay = Child<Transform>(scanner, "TubeRay").gameObject;
                s.InitialDelay = 0;
                var control = scanner.AddComponent<PowerGeneratorController>();
                // Off is the scanner's behaviour while its generator has no power. With
                // DefaultPowerEnabled false nothing is found in 2 s; Trigger(1) powers the
                // generator, and the alarm must then come within 0.5 s.
                control.GeneratorDisabledFunction = SecurityScanner.SecurityScannerFunction.Off;
                var g = new GameObject("Generator");
                Child<MeshRenderer>(g, "PowerGenerator");
                generator = control.Generator = g.AddComponent<PowerGenerator>();
                generator.PowerGeneratorOnline = g.AddComponent<AudioSource>();
                generator.DefaultPowerEnabled = false;
            });
            var found = Events<IntruderFoundAlarmEvent>();

            Host.Run(2);
            Assert.Empty(found);
            generator.Trigger(1);
            Assert.True(RunUntil(() => found.Count > 0, 0.5f));
            Assert.IsType<SecurityScanner>(found[0].Sender);
        }

        [Fact]
        public void AlarmLightsTheLightsSendsTheCatcherToItsAlarmWaypointsCountsAndIsCancelledAfterCancelTime()
        {
            AlarmManager alarm = null; AlarmLight light = null; Catcher catcher = null;
            Level(() =>
            {
                MakeSellerio(Vector3.zero);
                Devices["LaserGrid"]();
                // The catcher's patrol waypoint is at its own x -6, and its alarm waypoint at x -4
                // is where it must run once alarmed.
                catcher = MakeCatcher(new Vector3(-6, 0, 0), Wp(-6));
                catcher.AlarmWaypoints = new[] { Wp(-4) };
                alarm = new GameObject("Alarm").AddComponent<AlarmManager>();
                // With CancelTime 3, the alarm started by the laser grid is expected to end about
                // 3 s later.
                alarm.CancelTime = 3;
                var lights = alarm.gameObject.AddComponent<AlarmLightsManager>();
                lights.LightsContainer = Child<Transform>(alarm, "Lights").gameObject;
                // The alarm light gets a LightSources child holding a Light with a cylinder child.
                light = Child<AlarmLight>(lights.LightsContainer, "AlarmLight");
                light.gameObject.AddComponent<MeshRenderer>();
                Child<Transform>(Child<Light>(Child<Transform>(light, "LightSources"), "Light"), "cylinder");
            });
            var cancelled = Events<CancelAlarmEvent>();

            Assert.True(RunUntil(() => alarm.AlarmActive, 0.5f));
            Assert.True(light.IsEnabled);
            Assert.True(CurrentLevelState.Instance.AlarmTriggered);
            // Once the alarm is triggered, the first score line is expected to hold
            // LevelFinishedScore and the next two 0.
            var lines = CurrentLevelState.Instance.GetScoreLines(true);
            Assert.Equal(new[] { CurrentLevelState.LevelFinishedScore, 0, 0 }, new[] { lines[0].Score, lines[1].Score, lines[2].Score });
            Assert.True(catcher.Alarmed && catcher.Running);
            // 2.5 s into the alarm the catcher has reached x -4 and nothing has cancelled it yet.
            // The cancel must come within one more second, around CancelTime 3, and turn off the
            // alarm, the light and the catcher's alarm state.
            Host.Run(2.5f);
            Assert.Equal(-4f, catcher.transform.position.x, 1);
            Assert.Empty(cancelled);
            Assert.True(RunUntil(() => cancelled.Count > 0, 1));
            Assert.False(alarm.AlarmActive || light.IsEnabled || catcher.Alarmed);
        }

        [Fact]
        public void OverseerGivesTheOrderQueuedAtTheSuperTerminalAndSellerioGetsOut()
        {
            Sellerio sellerio = null; OverseerAI overseer = null; GetOrders getOrders = null;
            Level(() =>
            {
                sellerio = MakeSellerio(new Vector3(-2, 0, 0));
                // OverseerAI goes on an object that has an AIRuntimeController, and the Overseer
                // and terminal are linked both ways.
                overseer = new GameObject("Overseer").AddComponent<AIRuntimeController>().gameObject.AddComponent<OverseerAI>();
                Child<Animator>(overseer, "Model");
                var terminal = new GameObject("SuperTerminal").AddComponent<SuperTerminal>();
                terminal.Overseer = overseer;
                overseer.Terminal = terminal;
                var booth = new GameObject("Booth");
                booth.transform.position = new Vector3(0, 0, 1);
                // The booth gets its own SellerioDetection for the OrdersUpdater, with far 2 and
                // near 0.5.
                Detection(booth, new Vector3(1, 2, 1), new SellerioDetectionDistanceParameters { Enabled = true, FarDistance = 2, NearDistance = 0.5f });
                var updater = booth.AddComponent<OrdersUpdater>();
                updater.SuperTerminal = terminal;
                updater.VolumetricLight = Child<MeshRenderer>(booth, "Light").gameObject;
                getOrders = Child<GetOrders>(booth, "GetOrders", new Vector3(0, 0, -1));
                Child<GUIButtonObject>(getOrders, "Button");
                // Two ScriptedMovement children, each with waypoints (to.x,0,0) then to. The first
                // goes along x to 0 and into the booth at z 1, and the second goes along x to 2
                // and stays there, so the test can check both end points.
                foreach (var to in new[] { new Vector3(0, 0, 1), new Vector3(2, 0, 0) })
                {
                    var move = Child<ScriptedMovement>(getOrders, "Move");
                    Set(move, "Waypoints", new[] { new Vector3(to.x, 0, 0), to });
                    Set(move, "ChangeSellerioState", false);
                }
            });
            // One step lets the scene's components start before the GetOrders button is clicked
            // directly in code.
            Host.Step();
            getOrders.GetComponentInChildren<GUIButtonObject>().Clicked();

            // Expected order: Sellerio enters SellerioGetOrders and the Overseer starts giving the
            // order within 5 s. Two seconds later Sellerio is still in that state, standing at
            // (0,0,1). He then returns to SellerioIdle at (2,0,0) once the order ends.
            Assert.True(RunUntil(() => sellerio.CurrentState is SellerioGetOrders, 1));
            Assert.True(RunUntil(() => overseer.AnimGiveOrder, 5));
            Host.Run(2);
            Assert.True((sellerio.transform.position - new Vector3(0, 0, 1)).magnitude < 0.1f);
            Assert.IsType<SellerioGetOrders>(sellerio.CurrentState);
            Assert.True(RunUntil(() => sellerio.CurrentState is SellerioIdle, 5));
            Assert.False(overseer.AnimGiveOrder);
            Assert.True((sellerio.transform.position - new Vector3(2, 0, 0)).magnitude < 0.1f);
        }

        [Fact]
        public void SmallSellerioFollowsSellerioWhenAskedAgainAndLeavesThroughAnExitItSees()
        {
            Sellerio sellerio = null; SmallSellerio bot = null; Exit exit = null;
            Level(() =>
            {
                sellerio = MakeSellerio(new Vector3(6, 0, 0));
                var g = Body("SmallSellerio", Vector3.zero);
                Box(Child<Transform>(g, "Body"), new Vector3(0, 0.3f, 0), new Vector3(0.4f, 0.6f, 0.4f), false);
                g.AddComponent<FollowSellerio>();
                g.AddComponent<Sensors>();
                var sensor = g.AddComponent<ActionSensor>();
                sensor.Trigger = Child<TriggerHelper>(g, "Sensor");
                Box(sensor.Trigger, new Vector3(0, 0.5f, 0), Vector3.one, true);
                bot = g.AddComponent<SmallSellerio>();
                // The exit stands at (3,0,1). Its stimulus box sits a unit in front at z 0, on the
                // bot's path, and its trigger box marks the spot the bot must reach.
                exit = new GameObject("Exit").AddComponent<Exit>();
                exit.transform.position = new Vector3(3, 0, 1);
                var stimulus = Child<ActionStimulus>(exit, "Stimulus");
                stimulus.Collider = Box(stimulus, new Vector3(0, 0.5f, -1), new Vector3(0.5f, 1, 1), true);
                exit.ExitTrigger = Child<TriggerHelper>(exit, "Trigger");
                Box(exit.ExitTrigger, new Vector3(0, 0.5f, 0), new Vector3(0.5f, 1, 0.5f), true);
            });
            // Follow, StopFollow, Follow: HasFollower must turn false after stopping and true
            // again after the second Follow.
            Host.Step();
            bot.Follow(sellerio);
            bot.StopFollow();
            Assert.False(sellerio.HasFollower);
            bot.Follow(sellerio);

            Assert.True(sellerio.HasFollower);
            // Following Sellerio toward x 6 takes the bot past x 1, toward the exit's stimulus. It
            // is then expected to switch to SmallSellerioExiting, stop being Sellerio's follower,
            // and end within 0.1 of the exit's position.
            Assert.True(RunUntil(() => bot.transform.position.x > 1, 3));
            Assert.True(RunUntil(() => bot.CurrentState is SmallSellerioExiting, 3));
            Assert.False(sellerio.HasFollower);
            Assert.True(RunUntil(() => (bot.transform.position - exit.transform.position).magnitude < 0.1f, 3));
        }

        /// <summary>
        /// Puts a trigger box of the given size one unit up on a View child and gives it to
        /// SellerioDetection through its trigger field. Front and rear use the same distance
        /// parameters, so the owner's facing does not change the rate.
        /// </summary>
        static SellerioDetection Detection(GameObject owner, Vector3 size, SellerioDetectionDistanceParameters distance)
        {
            var trigger = Child<TriggerHelper>(owner, "View");
            Box(trigger, new Vector3(0, 1, 0), size, true);
            var detection = owner.AddComponent<SellerioDetection>();
            Set(detection, "trigger", trigger);
            detection.FrontDetection = detection.RearDetection = new SellerioDetectionParameters { DistanceDetection = distance };
            return detection;
        }

        // A sight sensor (Sensors + SightSensor) whose trigger box stands on the owner.
        static Transform Sight(GameObject owner, Vector3 size)
        {
            owner.AddComponent<Sensors>();
            var sensor = owner.AddComponent<SightSensor>();
            sensor.Trigger = Child<TriggerHelper>(owner, "Sight");
            Box(sensor.Trigger, new Vector3(0, 1, 0), size, true);
            return sensor.Trigger.transform;
        }

        /// <summary>
        /// Each builder returns the root object and adds a component named as its key; the alarm
        /// theory relies on that match.
        /// </summary>
        static readonly Dictionary<string, Func<GameObject>> Devices = new Dictionary<string, Func<GameObject>>
        {
            ["SearchLight"] = () =>
            {
                // The search light's only waypoint is its own transform, and its detector is a
                // 2-unit box one unit above it.
                var sl = new GameObject("SearchLight");
                sl.AddComponent<CharacterRotation>();
                sl.AddComponent<FlyMovement>();
                var detector = Child<TriggerHelper>(sl, "Detector", new Vector3(0, 1, 0));
                Box(detector, Vector3.zero, new Vector3(2, 2, 2), true);
                var light = sl.AddComponent<SearchLight>();
                Set(light, "detector", detector);
                Set(light, "lightCone", Child<MeshRenderer>(sl, "Cone"));
                light.Waypoints = new[] { sl.transform };
                return sl;
            },
            ["SecurityCamera"] = () =>
            {
                var cam = new GameObject("SecurityCamera");
                Sight(cam, new Vector3(2, 2, 2));
                Child<AnimatedIllumiShader>(Child<Transform>(cam, "Holder"), "Lens");
                cam.AddComponent<SecurityCamera>();
                return cam;
            },
            ["LaserGrid"] = () =>
            {
                var grid = new GameObject("LaserGrid");
                // Six Ray/RayPS child pairs, plus a thin upper detector box 0.2 across x at the
                // origin, where Sellerio stands.
                for (int i = 1; i <= 6; i++)
                {
                    Child<MeshRenderer>(grid, "Ray" + i);
                    Child<ParticleSystem>(grid, "Ray" + i + "PS");
                }
                var detector = Child<TriggerHelper>(grid, "Upper");
                Box(detector, new Vector3(0, 1, 0), new Vector3(0.2f, 2, 2), true);
                Set(grid.AddComponent<LaserGrid>(), "upperDetector", detector);
                return grid;
            },
            ["PatrolSpotlight"] = () =>
            {
                var spot = new GameObject("PatrolSpotlight");
                var light = spot.AddComponent<PatrolSpotlight>();
                light.Spotlight = Child<Transform>(spot, "Spotlight");
                var cone = Child<TriggerHelper>(spot, "Cone");
                Box(cone, new Vector3(0, 1, 0), new Vector3(2, 2, 2), true);
                Set(light, "LightConeTrigger", cone);
                // The hiding-spots trigger is given no box, only the light cone has one.
                Set(light, "HidingSpotsTrigger", Child<TriggerHelper>(spot, "Hiding"));
                return spot;
            },
        };
    }
}
