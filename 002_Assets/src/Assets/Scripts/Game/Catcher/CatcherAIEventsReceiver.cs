/*
 * Turns the parameterless Catcher_Step and Catcher_Idle methods into Step and Idle events, which
 * CatcherAI uses for its footstep and idle sounds.
 */
using System;
using UnityEngine;

public class CatcherAIEventsReceiver : GameBaseBehaviour
{
    public event EventHandler Step;
    public event EventHandler Idle;

    void Catcher_Step()
    {
        if (Step != null)
        {
            Step(this, EventArgs.Empty);
        }
    }
    void Catcher_Idle()
    {
        if (Idle != null)
        {
            Idle(this, EventArgs.Empty);
        }
    }
}
