/*
 * Holds a hiding spot's inspector-set pose; HideAction falls back to Crouch when this component is
 * absent.
 */
using UnityEngine;

public class HidingSpot : GameBaseBehaviour
{
    public enum HidingType
    {
        Crouch,
        WallLeft,
        WallFront,
        WallRight
    }

    [SerializeField]
    private HidingType hideType;

    public HidingType HideType { get { return hideType; } }
}
