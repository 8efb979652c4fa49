/*
 * When triggered, replaces the crane's fill and empty position lists with the configured ones and
 * resets it. Returns false if no crane is assigned.
 */
using UnityEngine;

public class CraneGoalSetter : Triggerable
{
    [SerializeField]
    protected MagneticCrane crane;

    [SerializeField]
    protected int[] positionsToFill;

    [SerializeField]
    protected int[] positionsToEmpty;

    protected override bool DoTrigger(int triggerState, GameObject sender)
    {
        if(crane == null)
            return false;

        crane.PositionsToFill = positionsToFill;
        crane.PositionsToEmpty = positionsToEmpty;

        crane.Reset();

        return true;
    }
}
