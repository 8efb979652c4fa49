/*
 * Base for one path step: StartStep begins the step, and UpdateStep returns true once it has
 * finished.
 */
using UnityEngine;

public abstract class MovePathStep : GameBaseBehaviour
{
	public abstract void StartStep(ICanFollowPath obj, IMovePathControl control);
	public abstract bool UpdateStep(ICanFollowPath obj, IMovePathControl control);
}
