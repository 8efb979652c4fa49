/*
 * Holds serializable tuning for detecting Sellerio: a distance group with an optional countdown
 * and a movement group with run and stealth distances, bundled in SellerioDetectionParameters. The
 * derived slopes change only when UpdateSlopes is called, so it must run after the distance or
 * countdown fields change.
 */
using UnityEngine;

[System.Serializable]
public class SellerioDetectionDistanceParameters
{
    public bool Enabled;

    public float FarDistance;
    public float NearDistance;

    public bool UseCountdown;
    public float CountdownDistance;
    public float CountdownTime;

    public float StandingModifier = 1;

    public float Slope { get; private set; }
    public float CountdownSlope { get; private set; }

    public void UpdateSlopes()
    {
        // Example: near 2 and far 10 give 1/(2-10) = -0.125. Equal distances or a zero
        // CountdownTime divide by zero and yield an infinite float.
        Slope = 1 / (NearDistance - FarDistance);
        CountdownSlope = 1 / CountdownTime;
    }
}

[System.Serializable]
public class SellerioDetectionMovementParameters
{
    public bool Enabled;

    public float RunDistance;
    public bool DetectStealth;
    public float StealthDistance;
}

[System.Serializable]
public class SellerioDetectionParameters
{
    public SellerioDetectionDistanceParameters DistanceDetection;
    public SellerioDetectionMovementParameters MovementDetection;

    /// <summary>
    /// Both groups start as fresh instances with default field values.
    /// </summary>
    public SellerioDetectionParameters()
    {
        DistanceDetection = new SellerioDetectionDistanceParameters();
        MovementDetection = new SellerioDetectionMovementParameters();
    }
}
