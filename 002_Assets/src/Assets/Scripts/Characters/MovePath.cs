/*
 * Holds an ordered list of path steps assigned in the inspector and exposes it read-only through
 * Steps.
 */
using UnityEngine;

public class MovePath : GameBaseBehaviour
{
    [SerializeField]
    private MovePathStep[] steps;

    public MovePathStep[] Steps { get { return steps; } }
}
