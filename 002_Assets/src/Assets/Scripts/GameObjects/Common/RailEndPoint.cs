using UnityEngine;

/// <summary>
/// An end of a RailTrack: a Generator, where MiniMonorailController puts cars on its track, and/or a Destroyer,
/// where the cars arriving at the end of the track are taken off.
/// </summary>
public class RailEndPoint : MonoBehaviour
{
    public bool Generator;
    public bool Destroyer;
    public RailTrack RailTrack;
}
