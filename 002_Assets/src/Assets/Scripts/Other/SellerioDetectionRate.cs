/*
 * Holds an overall rate, a distance rate, a time rate and the Sellerio they refer to.
 */
using UnityEngine;

public struct SellerioDetectionRate
{
    public float Rate;
    public float DistanceRate;
    public float TimeRate;
    public Sellerio Sellerio;
}
