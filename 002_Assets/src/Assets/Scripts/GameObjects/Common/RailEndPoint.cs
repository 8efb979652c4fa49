/*
 * Marks a rail end as a generator, a destroyer or both, and links it to its RailTrack.
 */
using UnityEngine;

public class RailEndPoint : MonoBehaviour
{
    public bool Generator;
    public bool Destroyer;
    public RailTrack RailTrack;
}
