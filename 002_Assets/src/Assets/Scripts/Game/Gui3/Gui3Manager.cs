/*
 * Routes pointer and touch gestures to Gui3Object components hit by a camera raycast on the GUI3
 * and GUI3Inventory layers. Each HandleInput call first binds each new finger id to the object it
 * hit. It then marks ended fingers, hands every pending gesture of each bound finger to its object
 * and removes those gestures from Gestures. Last, it releases the marked fingers. Both collections
 * persist across calls, so a finger stays bound to the object it first touched until its TouchEnd
 * is processed.
 */
using System.Collections.Generic;
using UnityEngine;

public class Gui3Manager
{
    /// <summary>
    /// Maps a finger id to the object that receives all of that finger's gestures until release.
    /// </summary>
    protected Dictionary<int, Gui3Object> capturedInputs;
    /// <summary>
    /// Holds finger ids whose TouchEnd was seen in this call; ReleaseInputs empties it.
    /// </summary>
    protected List<int> inputsToRelease;

    public Gui3Manager()
    {
        this.capturedInputs = new Dictionary<int, Gui3Object>();
        this.inputsToRelease = new List<int>();
    }

    public void HandleInput()
    {
        if (GameManager.Instance.MainCamera == null) return;
        if (!Gestures.GestureAvailable) return;

        // Locate TouchBegin or MouseDown gestures
        List<Gesture> gestures = Gestures.GetGestures(new GestureType[] { GestureType.TouchBegin, GestureType.Tap, GestureType.MouseDown, GestureType.MouseDownLeft, GestureType.MouseDown3D, GestureType.MouseDownLeft3D });

        for (int i = 0; i < gestures.Count; i++)
        {
            Vector3 mousePos = gestures[i].Position.FlipY().Vec3XY();
            RaycastHit hit;
            Ray ray = GameManager.Instance.MainCamera.ScreenPointToRay(mousePos);

            // Standard GUI layer
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("GUI3")))
            {
                if (hit.rigidbody != null)
                {
                    Gui3Object obj = hit.rigidbody.GetComponent<Gui3Object>();
                    if (obj != null)
                    {
                        CaptureInput(gestures[i].Id, obj);
                    }
                }
            }

            // Inventory GUI layer
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("GUI3Inventory")))
            {
                if (hit.rigidbody != null)
                {
                    Gui3Object obj = hit.rigidbody.GetComponent<Gui3Object>();
                    if (obj != null)
                    {
                        CaptureInput(gestures[i].Id, obj);
                    }
                }
            }
        }

        // Locate TouchEnd gestures to mark input for release
        gestures = Gestures.GetGestures(GestureType.TouchEnd);
        for (int i = 0; i < gestures.Count; i++)
        {
            if (capturedInputs.ContainsKey(gestures[i].Id))
            {
                // Release is only marked here, so the TouchEnd gesture is still delivered to the
                // bound object in the loop below before the binding goes.
                MarkInputForRelease(gestures[i].Id);
            }
        }

        // Deliver other gestures if appropriate
        foreach (var k in capturedInputs)
        {
            gestures = Gestures.GetGestures(k.Key);
            for (int j = 0; j < gestures.Count; j++)
            {
                k.Value.HandleInput(gestures[j]);
            }
            Gestures.RemoveGesturesForFinger(k.Key);
        }

        // Release if waiting
        ReleaseInputs();
    }

    /// <summary>
    /// Returns false and leaves the existing binding untouched when the finger id is already
    /// captured.
    /// </summary>
    protected bool CaptureInput(int fingerId, Gui3Object obj)
    {
        if (capturedInputs.ContainsKey(fingerId)) return false;
        capturedInputs[fingerId] = obj;
        return true;
    }

    protected void ReleaseInput(int fingerId)
    {
        capturedInputs.Remove(fingerId);
    }

    protected void MarkInputForRelease(int fingerId)
    {
        inputsToRelease.Add(fingerId);
    }

    /// <summary>
    /// Removing an id twice, or one no longer present, does no harm, since Dictionary.Remove just
    /// returns false.
    /// </summary>
    protected void ReleaseInputs()
    {
        for (int i = 0; i < inputsToRelease.Count; i++)
        {
            ReleaseInput(inputsToRelease[i]);
        }
        inputsToRelease.Clear();
    }
}
