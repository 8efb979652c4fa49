/*
 * Path followers expose a cached transform, their CharacterMovement and a settable
 * moving-animation flag.
 */
using UnityEngine;

public interface ICanFollowPath
{
    Transform CachedTransform { get; }
    CharacterMovement Movement { get; }
    bool AnimMoving { get; set; }
}
