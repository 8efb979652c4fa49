/*
 * Runs this level's scripted sequences: scene triggers call DoTrigger with an integer that is cast
 * to L08Sequences, and each case moves the active Sellerio, the overseer bot, the catcher or
 * props. Longer timed steps are handed to coroutines. The boss chase runs as BossHuntsSellerio,
 * which walks the overseer through OverseerWaypoints while HandleOverseerHeight adjusts its height
 * by x position. The hunt's handle is kept so the taze and hit cases can stop it. The outro
 * depends on order: BossHit has an effect only after OutroOverseerKill has set
 * enableOverseerDestroy.
 */
using System.Collections;
using Assets.Scripts.Game.Dialogues;
using Assets.Scripts.GUI;
using Assets.Scripts.Managers;
using UnityEngine;
using Random = System.Random;

namespace Assets.Scripts.Game.Ep1L08
{
    public class Ep1L08SpecialHandler : Triggerable
    {
        public CatcherAI CtrlCatcher;
        /// <summary>
        /// Each block gets gravity in OutroOverseerKill, and two seconds later its ThrowAwayWall
        /// push is enabled, so every entry needs a ThrowAwayWall component.
        /// </summary>
        public Rigidbody[] DestroyableBlocks;
        public Driller Driller;
        public OverseerAI OverseerFlyBot;
        public GameObject OverseerCollider;
        public Transform[] OverseerWaypoints;

        public ScriptedMovement ImprisonedSellerio;
        public DialogueDirector Dialogues;
        public Credits Credits;
        public FlyMovement FlyMovement1;

        /// <summary>
        /// Index into OverseerWaypoints for the boss hunt. It is never reset, so a second
        /// BossTrigger resumes from the stored index; once it equals the array length, the hunt
        /// goes straight to its final approach.
        /// </summary>
        private int curWP;
        /// <summary>
        /// Set by OutroOverseerKill; until then BossHit leaves the overseer's physics untouched.
        /// </summary>
        private bool enableOverseerDestroy;

        /// <summary>
        /// Kept so SellerioTazed and SellerioHit can stop the hunt; it stays null if BossTrigger
        /// never ran.
        /// </summary>
        private Coroutine bossHuntCoroutine;

        /// <summary>
        /// System.Random, as aliased in the usings, chooses the overseer weapon type for each
        /// waypoint.
        /// </summary>
        private Random random = new Random();

        /// <summary>
        /// The values are the trigger states sent by scene triggers, numbered by declaration order
        /// (SellerioGoesToCtrlRoom is 0, Searchlight1ToRight is 13), so inserting or reordering
        /// members changes which sequence an existing trigger starts.
        /// </summary>
        private enum L08Sequences
        {
            SellerioGoesToCtrlRoom,
            CtrlRoomStealth,
            CatcherReleased,
            BossTrigger,
            OutroStartPositioning,
            OutroOverseerKill,
            OutroEnd,
            BeforeBossDialogue,
            BossHit,
            SellerioTazed,
            SellerioHit,
            OutroImprisonedSellerioArrived,
            Searchlight1Position,
            Searchlight1ToRight
        }

        protected override bool DoTrigger(int triggerState, GameObject sender)
        {
            // An integer outside the enum range matches no case and does nothing, yet DoTrigger
            // still returns true.
            var seq = (L08Sequences) triggerState;

            var sellerio = GameManager.Instance.ActiveSellerio;

            switch (seq)
            {
                case L08Sequences.SellerioGoesToCtrlRoom:
                    sellerio.Running = true;
                    sellerio.Controllable = Sellerio.ControlFlags.None;
                    sellerio.ChangeState(sellerio.GetState<SellerioMove>());
                    // With StopOnObstacle off, obstacles do not halt the scripted run to x = -50;
                    // player control stays off until a later sequence restores it.
                    sellerio.Movement.StopOnObstacle = false;
                    sellerio.Movement.MoveTo(new Vector3(-50, 6, 0), RotationType.Through180, true);
                    break;

                case L08Sequences.CtrlRoomStealth:
                    sellerio.Running = false;
                    // The same scripted walk as above, but slowed to a walk in stealth mode,
                    // ending at x = -46.
                    sellerio.StealthMode = true;
                    sellerio.Controllable = Sellerio.ControlFlags.None;
                    sellerio.ChangeState(sellerio.GetState<SellerioMove>());
                    sellerio.Movement.StopOnObstacle = false;
                    sellerio.Movement.MoveTo(new Vector3(-46, 6, 0), RotationType.Through180,true);
                    break;

                case L08Sequences.CatcherReleased:
                    EventManager.FireEvent(new IntruderFoundAlarmEvent(this, sellerio.transform.position));
                    
                    // float.MaxValue keeps the camera on the catcher with no time limit;
                    // CtrlCatcherReleased unfocuses it three seconds later.
                    GameManager.Instance.FocusCamera(CtrlCatcher, float.MaxValue, distance: 8);
                    CtrlCatcher.Patrol = true;
                    
                    StartCoroutine(CtrlCatcherReleased());
                    break;

                case L08Sequences.BeforeBossDialogue:
                    sellerio.Controllable = Sellerio.ControlFlags.None;
                    sellerio.StealthMode = false;
                    // Sellerio loses control and leaves stealth while the overseer starts its
                    // chase animation and flies to (-64, -18, 3).
                    OverseerFlyBot.AnimChaseSellerio = true;
                    OverseerFlyBot.Movement.MoveTo(new Vector3(-64,-18,3));
                    break;

                case L08Sequences.BossTrigger:
                    MusicManager.Instance.PlayPlaylist(1);
                    // Only jumping is left to the player while the run to x = 44 is scripted.
                    sellerio.Controllable = Sellerio.ControlFlags.Jumping;
                    sellerio.DragMode = Sellerio.SellerioDragMode.Jumping;
                    sellerio.ChangeState(sellerio.GetState<SellerioMove>());
                    sellerio.Movement.StopOnObstacle = false;
                    sellerio.Movement.MoveTo(new Vector3(44, -18, 0), RotationType.Through180, true);

                    // Set before the hunt starts, so every MoveTo issued by the hunt uses these
                    // values.
                    OverseerFlyBot.Movement.MoveSpeed = 10;
                    OverseerFlyBot.Movement.Acceleration = 10;

                    bossHuntCoroutine = StartCoroutine(BossHuntsSellerio());
                    break;

                case L08Sequences.OutroStartPositioning:
                    StartCoroutine(OutroPositionSellerio());
                    break;

                case L08Sequences.OutroOverseerKill:
                    // Enabling the collider, disabling the overseer's FlyMovement, turning on
                    // gravity for the blocks and sending the driller to x = 30 stage the kill; the
                    // flag below then arms BossHit.
                    OverseerCollider.SetActive(true);
                    OverseerFlyBot.GetComponent<FlyMovement>().enabled = false;
                    foreach (var destroyableBlock in DestroyableBlocks)
                    {
                        destroyableBlock.useGravity = true;
                    }
                    Driller.MoveTo(new Vector3(30, -18, 3));

                    enableOverseerDestroy = true;

                    // Runs timed steps of 2, 4 and 8 seconds: block push, driller release and
                    // imprisoned Sellerio, then the active Sellerio's repositioning.
                    StartCoroutine(ImprisonedSellerioEntersStage());
                    break;

                case L08Sequences.BossHit:
                    // Before OutroOverseerKill the flag is false and a hit is ignored; afterwards
                    // the overseer's rigidbody becomes non-kinematic with gravity, so it drops.
                    if (enableOverseerDestroy)
                    {
                        OverseerFlyBot.CachedRigidbody.useGravity = true;
                        OverseerFlyBot.CachedRigidbody.isKinematic = false;
                    }
                    break;

                case L08Sequences.OutroEnd:
                    StartCoroutine(OutroEnd());
                    break;

                case L08Sequences.SellerioTazed:
                    // Only the hunt stops here; HandleOverseerHeight was started as a separate
                    // coroutine and keeps running until its last threshold.
                    if (bossHuntCoroutine != null) StopCoroutine(bossHuntCoroutine);

                    OverseerFlyBot.AnimChaseSellerioType = (int) WeaponType.None;
                    
                    sellerio.Movement.Stop();
                    sellerio.ChangeState(sellerio.GetState<SellerioCaptured>());
                    // Requires a KillSellerioWithDelay component on this object; the tazed case
                    // passes 4 and the hit case passes 2.
                    GetComponent<KillSellerioWithDelay>().KillSellerio(4);
                    break;

                case L08Sequences.SellerioHit:
                    if (bossHuntCoroutine != null) StopCoroutine(bossHuntCoroutine);

                    OverseerFlyBot.AnimChaseSellerioType = (int) WeaponType.None;

                    sellerio.Movement.Stop();
                    // After switching to the ragdoll, every ragdoll rigidbody gets a unit impulse
                    // along -z.
                    sellerio.RagdollSwitcher.Ragdoll = true;
                    var rbs = sellerio.RagdollSwitcher.RagdollModel.GetComponentsInChildren<Rigidbody>();
                    foreach (var rb in rbs)
                    {
                        rb.AddForce(new Vector3(0,0,-1), ForceMode.Impulse);
                    }
                    GetComponent<KillSellerioWithDelay>().KillSellerio(2);
                    break;

                case L08Sequences.OutroImprisonedSellerioArrived:
                    ImprisonedSellerio.GetComponent<CharacterRotation>().RotateTo(-120, RotationType.ShortestPath);
                    break;

                case L08Sequences.Searchlight1Position:
                    // Both searchlight moves keep y = -12.58 and z = 0.24; this one goes to x =
                    // -22, and Searchlight1ToRight goes to x = 14.
                    FlyMovement1.MoveTo(new Vector3(-22, -12.58f, 0.24f));
                    break;

                case L08Sequences.Searchlight1ToRight:
                    FlyMovement1.MoveTo(new Vector3(14f, -12.58f, 0.24f));
                    break;

            }

            return true;
        }

        /// <summary>
        /// Waits for the overseer's x to pass each threshold in order (-19.5, -4, 2, 12). At each
        /// one it changes only the Y of the current move target, alternating -16 and -18, and keeps
        /// the X and Z that BossHuntsSellerio last set. Each loop waits until x grows past its
        /// threshold, so the overseer must travel toward +x.
        /// </summary>
        private IEnumerator HandleOverseerHeight()
        {
            while (OverseerFlyBot.CachedTransform.position.x < -19.5f)
            {
                yield return null;
            }
            OverseerFlyBot.Movement.MoveTo(OverseerFlyBot.Movement.Target.SetY(-16));

            while (OverseerFlyBot.CachedTransform.position.x < -4)
            {
                yield return null;
            }
            OverseerFlyBot.Movement.MoveTo(OverseerFlyBot.Movement.Target.SetY(-18));

            while (OverseerFlyBot.CachedTransform.position.x < 2)
            {
                yield return null;
            }
            OverseerFlyBot.Movement.MoveTo(OverseerFlyBot.Movement.Target.SetY(-16));

            while (OverseerFlyBot.CachedTransform.position.x < 12)
            {
                yield return null;
            }
            OverseerFlyBot.Movement.MoveTo(OverseerFlyBot.Movement.Target.SetY(-18));
        }

        private IEnumerator BossHuntsSellerio()
        {
            var sellerio = GameManager.Instance.ActiveSellerio;

            StartCoroutine(HandleOverseerHeight());

            while (curWP < OverseerWaypoints.Length)
            {
                // The overseer flies to a point 1 unit right of the waypoint at z = 3, taking the
                // waypoint's Y, and watches the waypoint.
                var nextPos = OverseerWaypoints[curWP].position.SetZ(3);
                nextPos.x += 1;

                OverseerFlyBot.Movement.WatchTarget = OverseerWaypoints[curWP];
                OverseerFlyBot.Movement.MoveTo(nextPos);

                // The weapon fires once Sellerio's x comes within 4 of the waypoint; a waypoint at
                // x = 10 fires when Sellerio reaches x = 6.
                while (sellerio.CachedTransform.position.x < OverseerWaypoints[curWP].position.x - 4)
                {
                    yield return null;
                }

                // random.Next(1, 4) yields 1, 2 or 3, used both as the chase animation type and as
                // the laser particle type; after 2.7 s both are switched off and the index
                // advances.
                OverseerFlyBot.AnimChaseSellerioType = random.Next(1, 4);
                OverseerFlyBot.LaserParticles(OverseerFlyBot.AnimChaseSellerioType, true);
                
                yield return new WaitForSeconds(2.7f);

                OverseerFlyBot.LaserParticles(OverseerFlyBot.AnimChaseSellerioType, false);
                OverseerFlyBot.AnimChaseSellerioType = (int) WeaponType.None;
                curWP++;
            }

            // After the last waypoint, the overseer heads to (45, -18, 3) and turns to watch
            // Sellerio.
            OverseerFlyBot.Movement.MoveTo(new Vector3(45, -18, 3));
            OverseerFlyBot.Movement.WatchTarget = sellerio.CachedTransform;
        }

        /// <summary>
        /// After 3 s of the camera on the catcher, full control returns to Sellerio and the camera
        /// is released.
        /// </summary>
        private IEnumerator CtrlCatcherReleased()
        {
            yield return new WaitForSeconds(3f);

            var sellerio = GameManager.Instance.ActiveSellerio;

            sellerio.Controllable = Sellerio.ControlFlags.All;
            GameManager.Instance.UnfocusCamera();

            yield return null;
        }

        private IEnumerator OutroPositionSellerio()
        {
            var sellerio = GameManager.Instance.ActiveSellerio;

            sellerio.Controllable = Sellerio.ControlFlags.None;
            sellerio.ChangeState(sellerio.GetState<SellerioMove>());
            // Direct movement, then a walk to (52, -18, 6), polling every frame until the movement
            // reports Stopped before turning to -113.2 degrees.
            sellerio.Movement.MovementType = CharacterMovementType.Direct;
            sellerio.Movement.MoveTo(new Vector3(52, -18, 6), RotationType.Through180, true);

            while (sellerio.Movement.State != MovementState.Stopped)
            {
                yield return null;
            }
            sellerio.Rotation.RotateTo(-113.2f, RotationType.ShortestPath);
        }

        private IEnumerator ImprisonedSellerioEntersStage()
        {
            yield return new WaitForSeconds(2);

            for (int i = 0; i < DestroyableBlocks.Length; i++)
            {
                // The walls are enabled and their rigidbodies woken, so blocks that had come to
                // rest start reacting to the push.
                DestroyableBlocks[i].GetComponent<ThrowAwayWall>().IsEnabled = true;
                DestroyableBlocks[i].WakeUp();
            }

            yield return new WaitForSeconds(4);

            var constraints = Driller.CachedRigidbody.constraints;
            // Only the FreezeRotationZ bit is cleared, so the driller can rotate around z while
            // its other constraints stay as they were.
            constraints &= ~RigidbodyConstraints.FreezeRotationZ;
            Driller.CachedRigidbody.constraints = constraints;

            // The imprisoned Sellerio follows a scripted movement toward its own
            // IScriptedMovementTarget component.
            ImprisonedSellerio.Go(ImprisonedSellerio.GetInterfaceComponent<IScriptedMovementTarget>());

            yield return new WaitForSeconds(8);

            var sellerio = GameManager.Instance.ActiveSellerio;
      
            sellerio.ChangeState(sellerio.GetState<SellerioMove>());
            // The active Sellerio walks to (52, -18, 3) and, once stopped, turns to 60 degrees.
            sellerio.Movement.MoveTo(new Vector3(52, -18, 3), RotationType.Through180, true);

            while (sellerio.Movement.State != MovementState.Stopped)
            {
                yield return null;
            }
            sellerio.Rotation.RotateTo(60f, RotationType.ShortestPath);
        }

        private IEnumerator OutroEnd()
        {
            var sellerio = GameManager.Instance.ActiveSellerio;
            sellerio.ChangeState(sellerio.GetState<SellerioMove>());
            // The active Sellerio walks toward x = 70 while the imprisoned one goes back; after 3
            // s both are stopped wherever they are.
            sellerio.Movement.MoveTo(new Vector3(70, -18, 3), RotationType.Through180, true);

            var oldSellerio = ImprisonedSellerio.GetInterfaceComponent<IScriptedMovementTarget>();
            ImprisonedSellerio.GoBack(oldSellerio);

            yield return new WaitForSeconds(3);

            sellerio.Movement.Stop();
            oldSellerio.Movement.Stop();

            // The same event that SellerioExit fires when Sellerio enters an exit trigger.
            EventManager.FireEvent(new ExitEnteredEvent(this, sellerio));
        }
    }
}
