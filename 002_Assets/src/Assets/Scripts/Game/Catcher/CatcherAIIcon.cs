/*
 * Each frame chooses the icon over a catcher from its AI controller's current state and CatcherAI
 * flags, in this order: pursue, search, charger entry/exit, charging, none. Both components are
 * read from the parent object.
 */
using AISystem.States.CatcherStates;
using UnityEngine;

public class CatcherAIIcon : ActorIcon
{
    private CatcherAI catcher;
    private AIRuntimeController controller;

    private float time;

    private bool restartCharging = true;
    
    void Start()
    {
        InitActorIcon();
        catcher = CachedTransform.parent.GetComponent<CatcherAI>();
        controller = CachedTransform.parent.GetComponent<AIRuntimeController>();
    }

    void Update()
    {
        if (LevelSerializer.IsDeserializing)
            return;
        
        if (catcher == null)
        {
            Type = IconType.None;
            return;
        }

        var states = controller.CurrentState;

        // Because && binds tighter than ||, TazeSellerio shows Pursue even without an intruder.
        if (states is ChaseSellerio && catcher.Intruder != null || states is TazeSellerio)
        {
            Type = IconType.Pursue;
        }
        else if (catcher.Alarmed || catcher.LightConeBlinking.IsEnabled ||
                 (states is SellerioLost) || (catcher.Intruder != null && !(catcher.Intruder.CurrentState is SellerioHide)))
        {
            Type = IconType.Search;
        }
        else if (states is EnterCharger || states is ExitCharger)
        {
            // Entering or leaving the charger arms restartCharging, so the next charge animation
            // starts from its first frame.
            restartCharging = true;
            if (states is ExitCharger && catcher.Intruder != null && !(catcher.Intruder.CurrentState is SellerioHide))
            {
                Type = IconType.Search;
            }
            else
            {
                Type = IconType.None;
            }
        }
        else if (states is Charge)
        {
            time += Time.deltaTime;
            if (restartCharging)
            {
                time = 0.0f;
                restartCharging = false;
            }
            // time % 2 lies in [0,2), so v runs 0 to 3 with half a second per frame; for example
            // time 1.3 gives 2.6, so v is 2.
            int v = (int) (2 * ((time)%2));
            Type = IconType.Charge000 + v;

        }
        else
        {
            Type = IconType.None;
        }
    }
}
