/*
 * Works out how strongly a guard's trigger zone detects any player character inside it. Trigger
 * enter and exit events keep a list of characters with one entry each and a per-character
 * countdown timer. GetDetectionRate rates every entry through ComputeDetectionRate once per frame
 * and returns the highest. A rating is zero when the line of sight is blocked; otherwise it
 * combines distance bands, an optional time-based rise within a countdown range, and a check for
 * movement within range, using front or rear parameters depending on which side of the guard the
 * character is on.
 */
using System.Collections.Generic;
using UnityEngine;

public class SellerioDetection : GameBaseBehaviour
{
    [SerializeField]
    protected TriggerHelper trigger;

    /// <summary>
    /// The distance slopes of both parameter sets are recalculated in Init, both on a fresh start
    /// and after a load.
    /// </summary>
    [SerializeThis]
    public SellerioDetectionParameters FrontDetection;
    [SerializeThis]
    public SellerioDetectionParameters RearDetection;

    protected SellerioDetectionRate detectionRate;
    /// <summary>
    /// Starting at -1 means the first GetDetectionRate call always computes a result instead of
    /// returning the cached one.
    /// </summary>
    protected int lastFrame;

    protected List<SellerioItem> wobosInside;

    protected override void Awake()
    {
        base.Awake();

        wobosInside = new List<SellerioItem>();
        // The handlers are attached before the deserialization check, so they are hooked up on
        // every wake, including a load.
        trigger.TriggerEnter += TriggerEnter;
        trigger.TriggerExit += TriggerExit;

        lastFrame = -1;

        if (this.IsBeingDeserialized()) return;

        Init();
    }

    private void OnDeserialized()
    {
        Init();
    }

    private void Init()
    {
        FrontDetection.DistanceDetection.UpdateSlopes();
        RearDetection.DistanceDetection.UpdateSlopes();
    }

    public SellerioDetectionRate GetDetectionRate()
    {
        // Later calls in the same frame get the cached result, which also keeps the countdown
        // timers from advancing more than once per frame.
        if(Time.frameCount == lastFrame)
            return detectionRate;

        lastFrame = Time.frameCount;
        detectionRate = new SellerioDetectionRate();
        for(int i = 0; i < wobosInside.Count; ++i)
        {
            SellerioDetectionRate currentRate = ComputeDetectionRate(i);
            // Only a strictly higher rate replaces the current one, so among equal rates the first
            // entry in the list wins, and an empty list gives a default result.
            if(currentRate.Rate > detectionRate.Rate)
                detectionRate = currentRate;
        }

        return detectionRate;

    }

    /// <summary>
    /// The index must be valid for wobosInside, because the entry is read by position and may be
    /// written back.
    /// </summary>
    protected SellerioDetectionRate ComputeDetectionRate(int sellerioIdx)
    {
        SellerioItem sellerioItem = wobosInside[sellerioIdx];
        SellerioDetectionRate ret;
        ret = new SellerioDetectionRate();
        ret.Sellerio = sellerioItem.Sellerio;
        Vector3 sellerioPos = sellerioItem.Sellerio.CachedTransform.position;
        Vector3 catcherPos = trigger.CachedTransform.position;

        // Check for line of sight between guard and sellerio
        Vector3 from = catcherPos + new Vector3(0f, 0.5f, 0f);
        // Both ends of the ray are raised by 0.5 so it passes above the ground.
        Vector3 to = sellerioPos + new Vector3(0f, 0.5f, 0f);

        Vector3 los = to-from;
        Vector3 losDir = los.normalized;
        float losDist = los.magnitude;

        // A layer mask of 1 tests only Unity's layer 0, and any hit there returns a rate of zero
        // with only the character set.
        if(Physics.Raycast(from, losDir, losDist, 1))
            return ret;


        Vector3 catcherFwd = trigger.CachedTransform.forward;
        Vector3 sellerioDir = sellerioPos - catcherPos;

        float dot = Vector3.Dot(catcherFwd, sellerioDir);

        // A dot product of zero counts as front, so a character exactly level with the guard's
        // side uses FrontDetection.
        bool front = dot >= 0;

        // front or rear detection params
        SellerioDetectionParameters  detectionParam = front ? FrontDetection : RearDetection;

        float sellerioAbsDist = Vector3.Distance(sellerioPos, catcherPos);
        float detectionRate = 0f;
        // Distance detection first, using the relative distance of the sellerio from the catcher
        if(detectionParam.DistanceDetection.Enabled)
        {
            SellerioDetectionDistanceParameters distDetect = detectionParam.DistanceDetection;
            float distRate = 0f;
            // If the distace is superior to the far limit, detection is 0
            if(sellerioAbsDist >= distDetect.FarDistance)
                distRate = 0f;
            // If that distance is inferior to the near limit, detection is 1
            else if(sellerioAbsDist <= distDetect.NearDistance)
                distRate = 1f;
            // Otherwise, the detection depends on this formula
            else
            {
                // The countdown stays 0 unless it is enabled, so it only adds to the rate while
                // the character is between the near and far limits.
                float sellerioCounting = 0f;
                
                if(distDetect.UseCountdown)
                {
                    sellerioCounting = sellerioItem.Time;

                    // Out of countdown distance, we stop counting
                    if(sellerioAbsDist > distDetect.CountdownDistance)
                        sellerioCounting = 0f;
                    else // otherwise continue
                        sellerioCounting += Time.deltaTime;

                    // SellerioItem is a struct, so the changed copy has to be stored back in the
                    // list for the timer to persist.
                    sellerioItem.Time = sellerioCounting;
                    wobosInside[sellerioIdx] = sellerioItem;

                }

                // This is negative distance to the far limit times Slope; with FarDistance 10, a
                // distance of 6 and a Slope of -0.125, it gives 0.5.
                distRate = (sellerioAbsDist - distDetect.FarDistance) * distDetect.Slope;
                // A character out of stealth mode has the distance rate scaled by
                // StandingModifier.
                if(!sellerioItem.Sellerio.StealthMode) distRate *= distDetect.StandingModifier;

                ret.DistanceRate = distRate;

                if(distDetect.UseCountdown)
                {
                    float countingSlope = distDetect.CountdownSlope;
                    if(!sellerioItem.Sellerio.StealthMode) countingSlope *= distDetect.StandingModifier;

                    float tmpCountRate = sellerioCounting * countingSlope;
                    ret.TimeRate = tmpCountRate;

                    // The time-based rate grows by CountdownSlope per second within
                    // CountdownDistance and wins whenever it passes the distance rate.
                    distRate = Mathf.Max(distRate, tmpCountRate);
                }
            }

            if(distRate > detectionRate) detectionRate = distRate;
        }

        // Movement detection last
        if(detectionParam.MovementDetection.Enabled)
        {
            SellerioDetectionMovementParameters movementDetect = detectionParam.MovementDetection;
            float movRate = 0f;
            // Movement detection is all or nothing: a moving character within range rates 1, and
            // anything else rates 0.
            if(sellerioItem.Sellerio.Movement.State != MovementState.Stopped)
            {
                // Running
                if(!sellerioItem.Sellerio.StealthMode)
                {
                    if(sellerioAbsDist <= movementDetect.RunDistance) movRate = 1f;
                }
                else
                {
                    // A moving character in stealth mode is seen only if DetectStealth is set and
                    // it is within StealthDistance.
                    if(movementDetect.DetectStealth && sellerioAbsDist <= movementDetect.StealthDistance) movRate = 1f;
                }
            }

            if(movRate > detectionRate) detectionRate = movRate;
        }

        // The final rate is clamped to 0..1, so values above 1 from the slopes or modifiers are
        // capped.
        ret.Rate = Mathf.Clamp01(detectionRate);
        return ret;
    }

    private void TriggerEnter(TriggerHelper sender, Collider other)
    {
        // Only colliders on a rigidbody that carries a Sellerio component are tracked.
        if(other.attachedRigidbody == null) return;
        Sellerio sellerio = other.attachedRigidbody.GetComponent<Sellerio>();
        if(sellerio == null) return;

        // A character with several colliders gets only one entry, because a second enter for the
        // same character is ignored.
        if(GetSellerioIndex(sellerio) >= 0)
            return;

        SellerioItem sellerioItem = new SellerioItem();
        sellerioItem.Sellerio = sellerio;

        wobosInside.Add(sellerioItem);
    }

    private void TriggerExit(TriggerHelper sender, Collider other)
    {
        if(other.attachedRigidbody == null) return;
        Sellerio sellerio = other.attachedRigidbody.GetComponent<Sellerio>();
        if(sellerio == null) return;

        // An exit from any collider of a tracked character removes its entry and the countdown
        // time it had built up.
        int idx = GetSellerioIndex(sellerio);
        if(idx >= 0)
            wobosInside.RemoveAt(idx);
    }

    /// <summary>
    /// Returns the position of the character's entry in wobosInside, or -1 if it has none.
    /// </summary>
    protected int GetSellerioIndex(Sellerio sellerio)
    {
        for(int i = 0; i <  wobosInside.Count; ++i)
        {
            if(wobosInside[i].Sellerio == sellerio)
                return i;
        }

        return -1;
    }

    protected struct SellerioItem
    {
        public Sellerio Sellerio;
        public float Time;
    }
}
