/*
 * Xunit tests that build small scenes in code and step a host frame by frame to check three kinds
 * of catcher enemy: a plain Catcher, a task-driven TaskableCatcher and a waypoint-driven
 * CatcherAI. Each test passes a builder lambda to Level, which registers it as a scene and loads
 * it; the test then polls conditions with RunUntil, each within a limit in simulated seconds.
 * Taskable and AICatcher wire each robot's AIRuntimeController state graph by hand through
 * AddState and AddTransition. Set writes named fields that the builders cannot reach through a
 * public member, and Events collects raised events into a list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts.Managers;
using AISystem.States;
using UnityEngine;
using Xunit;
using CS = AISystem.States.CatcherStates;
using TS = AISystem.States.TaskableCatcherAI;

namespace Game.Tests
{
    // The catchers (Catcher, TaskableCatcher, CatcherAI) in a small level with its managers.
    public class EnemyTests : SceneTest
    {
        [Fact]
        public void CatcherPatrolsSeesSellerioAndTazesHimToDeath()
        {
            // These locals are filled only when the builder runs inside Level's scene load, so
            // they are set before the first assertion.
            Catcher catcher = null; Sellerio sellerio = null;
            Level(() =>
            {
                sellerio = MakeSellerio(new Vector3(4.5f, 0, 0));
                catcher = MakeCatcher(Vector3.zero, Wp(-2), Wp(2));
            });
            // The listener is registered after the scene loads, so the list holds only events
            // raised while the test steps the host.
            var killed = Events<SellerioKilledEvent>();

            // The catcher first walks to waypoint 0 at x=-2 and guards there; only when it heads
            // on toward x=2 does the Sellerio at x=4.5 come into its sight box.
            Assert.True(RunUntil(() => catcher.CurrentState is CatcherGuardAtWP && catcher.CurWP == 0, 5));
            // The xunit precision overload compares after rounding to one decimal place, so any x
            // that rounds to -2.0 passes.
            Assert.Equal(-2f, catcher.transform.position.x, 1);
            Assert.True(RunUntil(() => catcher.CurrentState is CatcherFollowIntruder, 5));
            Assert.Same(sellerio, catcher.Intruder);
            Assert.True(RunUntil(() => catcher.CurrentState is CatcherTazeIntruder, 3));
            Assert.IsType<SellerioCaptured>(sellerio.CurrentState);
            Assert.True(RunUntil(() => killed.Count > 0, 3));
            // The kill event must name this catcher as its sender, not the Sellerio.
            Assert.Same(catcher, killed[0].Sender);
        }

        [Fact]
        public void CatcherWalksIntoAPoweredChargerAndChargesWithSightOff()
        {
            Catcher catcher = null; Charger charger = null;
            Level(() =>
            {
                charger = MakeCharger(new Vector3(3, 0, 1));
                catcher = MakeCatcher(Vector3.zero, Wp(-2));
                // With a charger assigned, the catcher is already in CatcherCharging after a
                // single step, before it reaches the charger.
                Set(catcher, "useCharger", charger);
            });

            Host.Step();
            Assert.IsType<CatcherCharging>(catcher.CurrentState);
            Assert.True(RunUntil(() => charger.Charging, 10));
            // The charger stands at z=1, and the catcher must end within 0.05 of a point 0.2
            // beyond it on z, at (3, 0, 1.2).
            Assert.True((catcher.transform.position - new Vector3(3, 0, 1.2f)).magnitude < 0.05f);
            // The eye light found by name under the robot must be switched off while charging.
            Assert.False(catcher.FindChildRecursive("EyeLight").gameObject.activeSelf);
        }

        [Fact]
        public void TaskableCatcherTakesItsTasksInTurnPatrolGuardChargeByTheirPaths()
        {
            TaskableCatcher c = null; Charger charger = null; CatcherTasksManager manager = null; CatcherTasksGroup other = null;
            Level(() =>
            {
                charger = MakeCharger(new Vector3(0, 0, 1));
                var patrol = Task<CatcherPatrolTask>("waypoints", new[] { Wp(-1), Wp(1) });
                // The path starts with no steps because its Vent step has to be created as a child
                // of the path first; steps is assigned once that child exists.
                var path = Task<MovePath>("steps", null);
                var vent = Child<MoveTo>(path, "Vent", new Vector3(-5, 0, 0));
                // moveAtOnce is set on the Vent step so that it is the step that decides where the
                // catcher stands when it reaches Guard.
                Set(vent, "moveAtOnce", true);
                Set(path, "steps", new MovePathStep[] { vent });
                Set(patrol, "pathToNextTask", path);
                c = Taskable(Vector3.zero, patrol, Task<CatcherGuardTask>("waypoint", Wp(-2).WP), Task<CatcherChargeTask>("chargerToUse", charger));
                other = new CatcherTasksGroup();
                Set(other, "tasks", new CatcherTask[] { Task<CatcherPatrolTask>("waypoints", new[] { Wp(3) }) });
                // The catcher's own first group is kept at index 0 and the extra group becomes
                // index 1, which SwitchTasksGroup(1) selects.
                Set(c, "tasksGroups", new[] { c.TasksGroups[0], other });
                manager = new GameObject("Tasks").AddComponent<CatcherTasksManager>();
                Set(manager, "catchers", new[] { c });
                // A 5-second switch interval sets the pace of the timeouts below: patrol for about
                // 5 s, then Guard within 5.5 s.
                manager.TaskSwitchInterval = 5;
            });

            Assert.True(RunUntil(() => c.AIController.CurrentState is TS.Patrol, 1));
            Assert.True(RunUntil(() => c.AIController.CurrentState is TS.Guard, 5.5f));
            // Guard is entered right after MoveToNextTask runs the patrol task's path, so the
            // catcher stands at the Vent step's x=-5 rather than at the guard waypoint x=-2.
            Assert.Equal(-5f, c.transform.position.x, 1);
            // From the vent the catcher walks to the guard waypoint and must stop within 0.1 of
            // x=-2.
            Assert.True(RunUntil(() => c.Movement.State == MovementState.Stopped && Mathf.Abs(c.transform.position.x + 2) < 0.1f, 5));
            Assert.True(RunUntil(() => charger.Charging, 10));
            // TaskIdx 2 is the third task, the charge task.
            Assert.Equal(2, c.TaskIdx);
            Assert.Same(c, charger.ChargingCatcher);
            // After charging, the task order wraps back to the first task, the patrol, and the
            // catcher leaves the charger.
            Assert.True(RunUntil(() => c.AIController.CurrentState is TS.Patrol, 10));
            Assert.False(charger.Charging);
            Assert.True(RunUntil(() => c.AIController.CurrentState is TS.Guard, 6));
            manager.SwitchTasksGroup(1);
            Assert.True(RunUntil(() => c.AIController.CurrentState is TS.Patrol, 6));
            // After the group switch, the current task is the only task of the second group.
            Assert.Same(other.Tasks[0], c.CurrentTask);
        }

        [Fact]
        public void TaskableCatcherChasesASellerioItDetectsAndTazesHim()
        {
            TaskableCatcher c = null; Sellerio sellerio = null; ActorIcon icon = null;
            Level(() =>
            {
                sellerio = MakeSellerio(new Vector3(5, 0, 0));
                c = Taskable(Vector3.zero, Task<CatcherPatrolTask>("waypoints", new[] { Wp(3), Wp(-3) }));
                icon = Icon<TaskableCatcherIcon>(c);
            });
            var killed = Events<SellerioKilledEvent>();

            Assert.True(RunUntil(() => c.AIController.CurrentState is TS.ChaseSellerio, 5));
            // One extra step lets the icon show the Pursue type for the new chase state.
            Host.Step();
            Assert.Equal(ActorIcon.IconType.Pursue, icon.Type);
            Assert.Same(sellerio, c.Intruder);
            // The catcher starts at x=0 walking to x=3 and meets the Sellerio at x=5, so it must
            // spot him while still between x=2 and x=3.
            Assert.InRange(c.transform.position.x, 2f, 3f);
            Assert.True(RunUntil(() => c.AIController.CurrentState is TS.TazeSellerio, 3));
            Assert.True(RunUntil(() => killed.Count > 0, 5));
        }

        [Fact]
        public void TaskableCatcherStunnedByATeslaCoilBlowsUpAndCountsAsDestroyed()
        {
            TaskableCatcher c = null;
            Level(() =>
            {
                var coil = new GameObject("TeslaCoil");
                coil.transform.position = new Vector3(2, 0, 0);
                // The coil's upper trigger is a thin box 0.4 wide on x, centred 1 m up, standing
                // across the catcher's path at x=2.
                Box(Child<TriggerHelper>(coil, "UpperDetector"), new Vector3(0, 1, 0), new Vector3(0.4f, 2, 2), true);
                // A single upper interval of 100 is set on the coil.
                coil.AddComponent<TeslaCoil>().UpperIntervals = new[] { 100f };
                c = Taskable(Vector3.zero, Task<CatcherPatrolTask>("waypoints", new[] { Wp(4), Wp(0) }));
                // The detection box is shrunk to zero so nothing but the coil can change the
                // catcher's state.
                c.transform.Find("Detection").GetComponent<BoxCollider>().size = Vector3.zero;
            });

            Assert.True(RunUntil(() => c.AIController.CurrentState is TS.Stunned, 3));
            // The stun must happen on the way to x=4, after x=1.3 and before the catcher passes
            // the coil at x=2.
            Assert.InRange(c.transform.position.x, 1.3f, 2f);
            Assert.True(RunUntil(() => c.RagdollSwitcher.Ragdoll, 3.5f));
            // A stunned robot that switches to its ragdoll counts once in the level's
            // destroyed-enemy tally.
            Assert.Equal(1, CurrentLevelState.Instance.EnemiesDestroyed);
        }

        [Fact]
        public void CatcherAIChargesAfterItsPatrolRoundsAndPatrolsAgain()
        {
            CatcherAI c = null; Charger charger = null;
            Level(() =>
            {
                charger = MakeCharger(new Vector3(0, 0, 1));
                c = AICatcher(Vector3.zero, Wp(0.5f), Wp(-0.5f));
                Set(c, "useCharger", charger);
                // Two finished patrols must pass before the catcher goes to charge; the waypoints
                // at x=±0.5 keep each round short.
                Set(c, "patrolsBetweenCharges", 2);
                Set(c, "chargeTime", 2f);
            });

            Assert.True(RunUntil(() => c.AIController.CurrentState is CS.EnterCharger, 20));
            // At the switch to EnterCharger, PatrolCounter equals patrolsBetweenCharges, which is
            // 2.
            Assert.Equal(2, c.PatrolCounter);
            Assert.True(RunUntil(() => charger.Charging, 5));
            Assert.True(RunUntil(() => c.AIController.CurrentState is CS.Patrol, 8));
            // Charging for the set 2 s resets the patrol counter to 0 before patrolling resumes.
            Assert.Equal(0, c.PatrolCounter);
            Assert.False(charger.Charging);
        }

        [Fact]
        public void CatcherAIChasesASellerioItDetectsAndTazesHim()
        {
            CatcherAI c = null; Sellerio sellerio = null; ActorIcon icon = null;
            Level(() =>
            {
                sellerio = MakeSellerio(new Vector3(-5, 0, 0));
                c = AICatcher(Vector3.zero, Wp(-3), Wp(3));
                icon = Icon<CatcherAIIcon>(c);
            });
            var killed = Events<SellerioKilledEvent>();

            Assert.True(RunUntil(() => c.AIController.CurrentState is CS.ChaseSellerio, 5));
            Host.Step();
            Assert.Equal(ActorIcon.IconType.Pursue, icon.Type);
            Assert.True(RunUntil(() => c.AIController.CurrentState is CS.TazeSellerio, 3));
            Assert.IsType<SellerioCaptured>(sellerio.CurrentState);
            Assert.True(RunUntil(() => killed.Count > 0, 5));
        }

        // ---- the AISystem transitions its states imply: scene data of a catcher's AIRuntimeController ----

        static TaskableCatcher Taskable(Vector3 pos, params CatcherTask[] tasks)
        {
            // Builds a TaskableCatcher with one task group made from the given tasks and gives its
            // controller a hand-wired state graph.
            var c = AIBody<TaskableCatcher>(pos);
            var group = new CatcherTasksGroup();
            Set(group, "tasks", tasks);
            Set(c, "tasksGroups", new[] { group });
            var ai = c.GetComponent<AIRuntimeController>();
            void Transition(State from, Func<bool> when, State to) => ai.AddTransition(from, when, to);
            // NextTask is added first and acts as the entry state, which picks the state for the
            // current task; AICatcher likewise adds its starting state first.
            var (next, patrol, guard, enter) = (ai.AddState(new TS.NextTask()), ai.AddState(new TS.Patrol()), ai.AddState(new TS.Guard()), ai.AddState(new TS.EnterCharger()));
            var (charge, exit, move) = (ai.AddState(new TS.Charge()), ai.AddState(new TS.ExitCharger()), ai.AddState(new TS.MoveToNextTask()));
            var (chase, lost) = (ai.AddState(new TS.ChaseSellerio()), ai.AddState(new TS.SellerioLost()));
            Func<bool> seen = () => c.Intruder != null && c.Intruder.IsFollowable;
            Func<bool> stopped = () => c.Movement.State == MovementState.Stopped;
            // The stun transition has no source state, so it can fire from whatever state is
            // current; the tesla coil test relies on it firing from Patrol.
            Transition(null, () => c.IsStunned, ai.AddState(new TS.Stunned()));
            // A sighting starts a chase from every roaming state; the charger states and the chase
            // and taze states are left out of this list.
            foreach (State s in new State[] { next, patrol, guard, move, lost })
                Transition(s, seen, chase);
            // A catcher that is entering or using the charger first leaves it through ExitCharger,
            // then goes MoveToNextTask, then NextTask, and from there the sighting leads to the
            // chase.
            Transition(enter, seen, exit);
            Transition(charge, seen, exit);
            // NextTask picks its state from the current task's type, but only when no group switch
            // is pending.
            Transition(next, () => !c.TaskSwitched && c.CurrentTask is CatcherPatrolTask, patrol);
            Transition(next, () => !c.TaskSwitched && c.CurrentTask is CatcherGuardTask, guard);
            Transition(next, () => !c.TaskSwitched && c.CurrentTask is CatcherChargeTask, enter);
            Transition(patrol, () => c.TaskSwitched, move);
            Transition(guard, () => c.TaskSwitched, move);
            Transition(enter, stopped, charge);
            // Charging is left only when a task switch is pending and the catcher is not locked in
            // the charger.
            Transition(charge, () => c.TaskSwitched && !c.LockedInCharger, exit);
            Transition(exit, stopped, move);
            Transition(move, () => move.Finished, next);
            Transition(chase, () => !seen(), lost);
            // The taze starts once the squared distance to the intruder is at most
            // Catcher.TazeDistanceSqr; this graph has no way out of the taze state.
            Transition(chase, () => (c.Intruder.CachedTransform.position - c.CachedTransform.position).sqrMagnitude <= Catcher.TazeDistanceSqr, ai.AddState(new TS.TazeSellerio()));
            Transition(lost, () => lost.Finished, next);
            return c;
        }

        static CatcherAI AICatcher(Vector3 pos, params TimedWaypoint[] waypoints)
        {
            // Builds a CatcherAI that patrols the given waypoints, with no alarm waypoints and its
            // own AudioSource as its only phrase.
            var c = AIBody<CatcherAI>(pos);
            c.Waypoints = waypoints;
            c.AlarmWaypoints = new TimedWaypoint[0];
            c.CommonPhrases = new[] { c.GetComponent<AudioSource>() };
            var ai = c.GetComponent<AIRuntimeController>();
            void Transition(State from, Func<bool> when, State to) => ai.AddTransition(from, when, to);
            var (enter, patrol, back) = (new CS.EnterCharger(), new CS.Patrol(), new CS.MoveToLastWaypoint());
            // The first state added depends on StartCharging, then on Patrol; otherwise the
            // catcher starts by moving back to its last waypoint.
            ai.AddState(c.StartCharging ? enter : c.Patrol ? (State)patrol : back);
            foreach (State s in new State[] { enter, patrol, back }) ai.AddState(s);
            var (guard, charge, exit) = (ai.AddState(new CS.GuardPosition()), ai.AddState(new CS.Charge()), ai.AddState(new CS.ExitCharger()));
            var (chase, lost) = (ai.AddState(new CS.ChaseSellerio()), ai.AddState(new CS.SellerioLost()));
            Func<bool> seen = () => c.Intruder != null && c.Intruder.IsFollowable;
            // && binds before ||, so an alarmed catcher always patrols, and an unalarmed one
            // patrols only when Patrol and CanPatrol are both set.
            Func<bool> patrols = () => c.Alarmed || c.Patrol && c.CanPatrol;
            foreach (State s in new State[] { patrol, back, guard, lost })
                Transition(s, seen, chase);
            Transition(enter, seen, exit);
            Transition(charge, seen, exit);
            // This goes before the plain Finished-to-back transition, which also holds when the
            // counter is reached; the charge test only reaches EnterCharger if this transition is
            // taken first.
            Transition(patrol, () => patrol.Finished && c.UseCharger != null && c.PatrolsBetweenCharges > 0 && c.PatrolCounter >= c.PatrolsBetweenCharges, enter);
            Transition(patrol, () => patrol.Finished, back);
            Transition(back, () => back.Finished, guard);
            Transition(guard, patrols, patrol);
            Transition(enter, () => enter.Finished, charge);
            Transition(charge, () => charge.Finished, exit);
            // As with patrol, the patrols() transition goes before the fallback to
            // MoveToLastWaypoint, which fires whenever the exit finishes.
            Transition(exit, () => exit.Finished && patrols(), patrol);
            Transition(exit, () => exit.Finished, back);
            // Unlike Taskable, which uses a distance check, the taze here starts when the chase
            // state reports it has finished.
            Transition(chase, () => chase.Finished, ai.AddState(new CS.TazeSellerio()));
            Transition(chase, () => !seen(), lost);
            Transition(lost, () => lost.Finished && patrols(), patrol);
            Transition(lost, () => lost.Finished, back);
            return c;
        }

        // ---- scene helpers ----

        internal static bool RunUntil(Func<bool> condition, float seconds)
        {
            // The loop steps one frame at a time while time remains and the condition is false;
            // with a FrameTime of 0.02, a limit of 5 allows at most 250 steps.
            for (float t = 0; t < seconds && !condition(); t += Host.FrameTime)
                Host.Step();
            // The condition is checked once more after the last step, so a limit of 0 or less only
            // tests the present state.
            return condition();
        }

        internal static List<T> Events<T>() where T : BaseEvent
        {
            var list = new List<T>();
            // The list's Add method is the handler, so each matching event raised later is
            // appended in order; it is not unregistered here.
            EventManager.Register<T>(list.Add);
            return list;
        }

        // Level 1's scene: the managers, a camera, a floor, and what the test builds.
        internal static void Level(Action build)
        {
            // The builder is registered as scene 2 under this name, and loading it runs the
            // managers, the floor and then the test's own objects.
            Host.RegisterScene(2, "Ep1-Lvl01", () =>
            {
                LevelManagers();
                // The floor box is centred at y=-0.5 with height 1, so its top surface lies at y=0
                // where bodies stand; it spans 40 by 8 metres.
                Box(new GameObject("Floor"), new Vector3(0, -0.5f, 0), new Vector3(40, 1, 8), false);
                build();
            });
            Host.LoadScene(2);
        }

        internal static Sellerio MakeSellerio(Vector3 pos)
        {
            var g = Body("Sellerio", pos);
            var s = g.AddComponent<Sellerio>();
            // The capsule is centred 0.55 m up and is 1.1 m tall, so it spans y=0 to 1.1 above the
            // floor.
            s.mainCollider = Child<CapsuleCollider>(s, "Collider", new Vector3(0, 0.55f, 0));
            s.mainCollider.radius = 0.25f;
            s.mainCollider.height = 1.1f;
            // The SightStimulus on the collider is what sight and detection sensors pick up as the
            // Sellerio.
            s.mainCollider.gameObject.AddComponent<SightStimulus>().Collider = s.mainCollider;
            Child<SellerioEventsReceiver>(s, "Model").gameObject.AddComponent<Animator>();
            // Ragdoll looks up the child named Model, so the model has to be created before this
            // call.
            Ragdoll(g);
            Child<ParticleSystem>(s, "BlowParticles");
            return s;
        }

        // A body that moves by CharacterMovement on the floor.
        internal static GameObject Body(string name, Vector3 pos)
        {
            var g = new GameObject(name);
            g.transform.position = pos;
            var body = g.AddComponent<Rigidbody>();
            // With gravity off and rotation frozen, the body moves only through CharacterMovement
            // and turns only through CharacterRotation.
            body.useGravity = false;
            body.constraints = RigidbodyConstraints.FreezeRotation;
            g.AddComponent<CharacterRotation>();
            // Obstacle avoidance is turned off so bodies keep straight lines between points in
            // these scenes.
            g.AddComponent<CharacterMovement>().AvoidObstacles = false;
            return g;
        }

        static void Ragdoll(GameObject g)
        {
            var rs = g.AddComponent<RagdollSwitcher>();
            // The switcher's Model is the child found by name, and nothing else is disabled on
            // switching.
            Set(rs, "Model", g.transform.Find("Model").gameObject);
            Set(rs, "DisableOnSwitch", new GameObject[0]);
        }

        // A catcher robot: body collider, model, taser sparkles, eye light.
        static GameObject Robot(Vector3 pos)
        {
            var c = Body("Catcher", pos);
            // The body box is centred 0.8 m up and is 1.6 m tall, so it stands on the floor from
            // y=0.
            Box(c, new Vector3(0, 0.8f, 0), new Vector3(0.6f, 1.6f, 0.6f), false);
            // This AudioSource is reused as CatcherAI's only common phrase.
            c.AddComponent<AudioSource>();
            Child<Animator>(c.transform, "Model");
            Child<ParticleSystem>(Child<Transform>(c.transform, "TaserSparkle"), "Spark");
            // The EyeLight child is looked up by name when each catcher is built, and the charger
            // test checks it.
            Child<Transform>(c.transform, "EyeLight");
            return c;
        }

        internal static Catcher MakeCatcher(Vector3 pos, params TimedWaypoint[] waypoints)
        {
            var c = Robot(pos);
            c.AddComponent<Sensors>();
            var sight = c.AddComponent<SightSensor>();
            // The sight trigger is centred 1.75 m ahead with a depth of 3.5 m, so it reaches from
            // the robot's origin to 3.5 m in front.
            sight.Trigger = Child<TriggerHelper>(c.transform, "Sight", new Vector3(0, 0.5f, 1.75f));
            Box(sight.Trigger, Vector3.zero, new Vector3(1, 1, 3.5f), true);
            var catcher = c.AddComponent<Catcher>();
            Set(catcher, "eyeLight", c.transform.Find("EyeLight").gameObject);
            catcher.Waypoints = waypoints;
            catcher.AlarmWaypoints = new TimedWaypoint[0];
            return catcher;
        }

        // A TaskableCatcher or CatcherAI robot: it detects a standing Sellerio within 2.5 m in front of it.
        static T AIBody<T>(Vector3 pos) where T : Component
        {
            var c = Robot(pos);
            c.transform.Find("Model").gameObject.AddComponent<CatcherAIEventsReceiver>();
            var trigger = Child<TriggerHelper>(c.transform, "Detection");
            // The detection trigger is a wide box, 10 m on x and 2 m on z, centred 0.5 m up, so
            // the detection settings decide what counts as seen.
            Box(trigger, new Vector3(0, 0.5f, 0), new Vector3(10, 1, 2), true);
            var detection = c.AddComponent<SellerioDetection>();
            Set(detection, "trigger", trigger);
            detection.FrontDetection = new SellerioDetectionParameters();
            // Only front detection by distance is enabled, with a far distance of 4 and a near
            // distance of 2.5; rear detection keeps default parameters.
            detection.FrontDetection.DistanceDetection = new SellerioDetectionDistanceParameters { Enabled = true, FarDistance = 4, NearDistance = 2.5f };
            detection.RearDetection = new SellerioDetectionParameters();
            c.AddComponent<AIRuntimeController>();
            Ragdoll(c);
            c.AddComponent<ColorBlinking>();
            // The catcher component T is added after its controller, detection, ragdoll and
            // blinking components exist on the robot.
            var catcher = c.AddComponent<T>();
            Set(catcher, "eyeLight", c.transform.Find("EyeLight").gameObject);
            return catcher;
        }

        // The icon over a catcher's head, showing what its AI is doing.
        static ActorIcon Icon<T>(Component catcher) where T : ActorIcon
        {
            var icon = Child<T>(catcher, "Icon");
            Child<MeshRenderer>(icon, "IconQuad");
            // The materials list gets one null slot per icon type, so indexing it by any IconType
            // below Count stays in range.
            icon.Materials = new List<Material>(new Material[(int)ActorIcon.IconType.Count]);
            return icon;
        }

        static Charger MakeCharger(Vector3 pos)
        {
            var charger = new GameObject("Charger");
            charger.transform.position = pos;
            // Each particle child is created by name before the Charger component is added.
            foreach (var n in new[] { "ParticlesContinuous", "ParticlesOvercharging", "ParticlesBroken" })
                Child<Transform>(charger.transform, n);
            // The charger's Button child carries both a GUIButtonObject and an ActiveObject.
            Child<Assets.Scripts.Game.GUIButtonObject>(charger.transform, "Button").gameObject.AddComponent<ActiveObject>();
            return charger.AddComponent<Charger>();
        }

        static T Task<T>(string field, object value) where T : Component
        {
            // Each task gets its own GameObject named after its type, with one named field set;
            // callers set more fields later through Set.
            var task = new GameObject(typeof(T).Name).AddComponent<T>();
            Set(task, field, value);
            return task;
        }

        internal static TimedWaypoint Wp(float x)
        {
            // Each waypoint has its own transform placed on the floor line at (x, 0, 0) and a Time
            // of 0.5.
            var wp = new TimedWaypoint { WP = new GameObject("WP").transform, Time = 0.5f };
            wp.WP.position = new Vector3(x, 0, 0);
            return wp;
        }
    }
}
