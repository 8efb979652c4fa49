/*
 * Base component that receives gestures from Gui3Manager, found through its Rigidbody.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class Gui3Object : GameBaseBehaviour
{
    public virtual void HandleInput(Gesture gesture)
    {
    }
}
