/*
 * Scripts a fixed sequence that moves Sellerio and a driller through the level from code, by
 * polling positions and the spotlight angle once per frame. Start launches RunSellerio, which
 * alternates between waiting for the spotlight to sweep past set angles and sending Sellerio to
 * fixed points. Once Sellerio passes x = -28, it starts RunDriller alongside itself. Sellerio then
 * runs right while swipes are issued at set x positions, and each matching cart is told to disable
 * after its run. RunDriller moves the driller along waypoints and ends by handing it and a bridge
 * over to physics.
 */
using System.Collections;
using UnityEngine;

public class Shot3Script : GameBaseBehaviour
{
    public DrillerShot3 Driller;
    public Sellerio Sellerio;
    public SpringCamera Camera;
    public Transform Spotlight;
    public Transform FallingBridge;
    public Monorail[] Carts;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(RunSellerio());
    }

    IEnumerator RunSellerio()
    {
        // Waiting one frame lets every other component's Start run before stealth mode is set and
        // the first move begins.
        yield return null;
        Sellerio.StealthMode = true;

        // Waits for the beam to reach at least 28 degrees and then swing back to 28 or below, so
        // Sellerio moves just after it passes.
        yield return StartCoroutine(WaitForSpotlightMoveRight(28));

        // Sets the destination first and then switches Sellerio into its move state.
        // WaitWhileSellerioMoving then blocks until Movement reports Stopped.
        Sellerio.Movement.MoveTo(new Vector3(-59.5f, 10, 0.0f), RotationType.Through180, true);
        Sellerio.ChangeState(Sellerio.GetState<SellerioMove>());
        yield return StartCoroutine(WaitWhileSellerioMoving());

        yield return StartCoroutine(WaitForSpotlightMoveRight(8));

        Sellerio.Movement.MoveTo(new Vector3(-53, 10, 0.0f), RotationType.Through180, true);
        Sellerio.ChangeState(Sellerio.GetState<SellerioMove>());
        yield return StartCoroutine(WaitWhileSellerioMoving());

        yield return StartCoroutine(WaitForSpotlightMoveRight(-16));

        Sellerio.Movement.MoveTo(new Vector3(-44, 10, 0.0f), RotationType.Through180, true);
        Sellerio.ChangeState(Sellerio.GetState<SellerioMove>());
        yield return StartCoroutine(WaitWhileSellerioMoving());

        yield return StartCoroutine(WaitForSpotlightMoveLeft(-5));

        // A single long move toward x = 106. The waits that follow only watch x pass thresholds
        // while this move continues.
        Sellerio.Movement.MoveTo(new Vector3(106, 10, 0.0f), RotationType.Through180, true);
        Sellerio.ChangeState(Sellerio.GetState<SellerioMove>());

        yield return StartCoroutine(WaitForSellerioMoveTo(-37));
        Sellerio.StealthMode = false;
        Sellerio.Running = true;
        yield return StartCoroutine(WaitForSellerioMoveTo(-28));

        // Not yielded, so the driller sequence runs alongside the rest of this one.
        StartCoroutine(RunDriller());

        Camera.SetRotation(-20, 10);
        Camera.SetDistance(6);

        yield return StartCoroutine(WaitForSellerioMoveTo(34));
        // From here each x threshold issues one swipe and releases the next cart, so Carts needs
        // at least six entries.
        Sellerio.DraggedDown(TKSwipeDirection.Down);
        Carts[0].DisableAfterRun();

        yield return StartCoroutine(WaitForSellerioMoveTo(42));
        Sellerio.DraggedUp(TKSwipeDirection.Up);
        Carts[1].DisableAfterRun();

        yield return StartCoroutine(WaitForSellerioMoveTo(53));
        Sellerio.DraggedDown(TKSwipeDirection.Down);
        Carts[2].DisableAfterRun();

        yield return StartCoroutine(WaitForSellerioMoveTo(62));
        Sellerio.DraggedUp(TKSwipeDirection.Up);
        Carts[3].DisableAfterRun();

        yield return StartCoroutine(WaitForSellerioMoveTo(72));
        Sellerio.DraggedUp(TKSwipeDirection.Up);
        Carts[4].DisableAfterRun();

        yield return StartCoroutine(WaitForSellerioMoveTo(83));
        Sellerio.DraggedDown(TKSwipeDirection.Down);
        Carts[5].DisableAfterRun();

        yield return StartCoroutine(WaitForSellerioMoveTo(98));

        Camera.SetTarget(new Vector3(96, 12, 0));
    }

    IEnumerator RunDriller()
    {
        Driller.LightsEnabled = true;

        Driller.StartDrilling();

        Driller.MoveTo(new Vector3(-27.0f, 10, 2.8f));
        yield return StartCoroutine(WaitWhileDrillerMoving());
        Driller.MoveTo(new Vector3(20.0f, 10, 2.8f));

        yield return StartCoroutine(WaitForDrillerMoveTo(8));

        yield return StartCoroutine(WaitForDrillerMoveTo(16));

        yield return StartCoroutine(WaitWhileDrillerMoving());

        Driller.MoveTo(new Vector3(21.5f, 10, 1.4f));
        yield return StartCoroutine(WaitWhileDrillerMoving());
        Driller.MoveTo(new Vector3(96.0f, 10, 1.4f));

        yield return StartCoroutine(WaitForDrillerMoveTo(95));

        // Releases every rigidbody constraint and turns on gravity so the driller can fall freely.
        Driller.CachedRigidbody.useGravity = true;
        Driller.CachedRigidbody.constraints = RigidbodyConstraints.None;
        // Tilts the bridge at 60 degrees per second for about 0.2 s, roughly 12 degrees, then
        // pauses 0.8 s before letting physics drop it.
        float t = 0.0f;
        while(t < 0.2f)
        {
            t += Time.deltaTime;
            FallingBridge.Rotate(60.0f * Time.deltaTime, 0.0f, 0.0f, Space.Self);
            yield return null;
        }
        yield return new WaitForSeconds(0.8f);

        FallingBridge.rigidbody.isKinematic = false;
        FallingBridge.rigidbody.useGravity = true;
    }
    
    /// <summary>
    /// Maps localEulerAngles.y from 0..360 to -180..180, for example 350 becomes -10, so that
    /// negative thresholds such as -16 and -5 compare correctly.
    /// </summary>
    float GetSpotlightAngle()
    {
        float spotlightAngle = Spotlight.localEulerAngles.y;
        if(spotlightAngle > 180.0f)
            spotlightAngle -= 360.0f;
        return spotlightAngle;
    }

    IEnumerator WaitForSpotlightMoveRight(float angle)
    {
        while(GetSpotlightAngle() < angle)
            yield return null;
        while(GetSpotlightAngle() > angle)
            yield return null;
    }

    /// <summary>
    /// The mirror of the rightward wait: first until the angle falls to -5 or below, then until it
    /// rises back to at least -5.
    /// </summary>
    IEnumerator WaitForSpotlightMoveLeft(float angle)
    {
        while(GetSpotlightAngle() > angle)
            yield return null;
        while(GetSpotlightAngle() < angle)
            yield return null;
    }

    IEnumerator WaitWhileSellerioMoving()
    {
        while(Sellerio.Movement.State != MovementState.Stopped)
            yield return null;
    }

    IEnumerator WaitWhileDrillerMoving()
    {
        while(Driller.Moving)
            yield return null;
    }

    /// <summary>
    /// Only handles motion toward +x, and returns at once if Sellerio is already past x.
    /// </summary>
    IEnumerator WaitForSellerioMoveTo(float x)
    {
        while(Sellerio.CachedTransform.position.x < x)
            yield return null;
    }

    IEnumerator WaitForDrillerMoveTo(float x)
    {
        while(Driller.CachedTransform.position.x < x)
            yield return null;
    }
}
