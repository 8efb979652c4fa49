/*
 * Does the same icon selection as CatcherAIIcon for the Catcher and CatcherState types, using the
 * charger's in, charging and out phases. The time and restartCharging fields are saved, so the
 * charge animation keeps its phase across a load.
 */
using UnityEngine;

public class CatcherIcon : ActorIcon
{
    private Catcher catcher;

    [SerializeThis]
    private float time;

    [SerializeThis]
    private bool restartCharging = true;
    
    void Start()
    {
        InitActorIcon();
        catcher = CachedTransform.parent.GetComponent<Catcher>();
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

        CatcherState state = catcher.CurrentState;

        if ((state is CatcherFollowIntruder && catcher.Intruder != null) || state is CatcherTazeIntruder)
        {
            Type = IconType.Pursue;
        }
        else if (catcher.Alarmed 
            || ((state is CatcherFollowIntruder && catcher.Intruder == null) || state is CatcherCheckAlarm || (catcher.Intruder != null && !catcher.Intruder.IsHiddenInShadow)))
        {
            Type = IconType.Search;
        }
        else if (state is CatcherCharging)
        {
            // If none of the three phase flags is true, Type keeps its value from the previous
            // frame.
            CatcherCharging charging = state as CatcherCharging;
            if (charging.IsMovingIn)
            {
                restartCharging = true;
                Type = IconType.None;
            }
            else if (charging.IsCharging)
            {
                time += Time.deltaTime;
                if (restartCharging)
                {
                    time = 0.0f;
                    restartCharging = false;
                }
                // For example, time 3.7 gives 3.7 % 2 = 1.7, doubled to 3.4, so the frame is
                // Charge000 + 3.
                int v = (int) (2*((time)%2));
                Type = IconType.Charge000 + v;
            }
            else if (charging.IsMovingOut)
            {
                restartCharging = true;
                Type = IconType.None;
            }
        }
        else
        {
            Type = IconType.None;
        }
    }
}
