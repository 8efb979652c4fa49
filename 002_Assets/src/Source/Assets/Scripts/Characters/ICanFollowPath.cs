using UnityEngine;

/// <summary> A character that walks the steps of a MovePath. </summary>
public interface ICanFollowPath
{
    Transform CachedTransform { get; }
    CharacterMovement Movement { get; }
    bool AnimMoving { get; set; }
}
