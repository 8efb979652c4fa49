/*
 * Keeps the catcher standing at a waypoint and decides when it leaves. Each Execute adds frame
 * time to a timer that Start resets. When patrolling or alarmed with waypoints, it leaves after
 * the current waypoint's Time, heading to a powered, unbroken charger if one is assigned and
 * otherwise to the next waypoint. Without patrol or alarm it idles, and it goes charging once
 * DefaultGuardTime has passed.
 */
using UnityEngine;
using Solvino.Extensions;

public class CatcherGuardAtWP : CatcherState
{
    [SerializeThis]
    private float time;
    
    // Default constructor for calling from inheritor
    public CatcherGuardAtWP() : this(null) { }
    public CatcherGuardAtWP(Catcher machine) : base(machine) { }
    
    public override void Start()
    {
        time = 0;
        Machine.AnimGuard = true;
    }
    
    public override void Execute()
    {
        // Alarm waypoints replace the normal ones only while alarmed and only when at least one
        // exists.
        var waypoints = 
            Machine.Alarmed && Machine.AlarmWaypoints.Length > 0 ? 
            Machine.AlarmWaypoints : Machine.Waypoints;
        
        time += Time.deltaTime;
        if ((Machine.Patrol || Machine.Alarmed) && waypoints.Length > 0)
        {
            // Switch state
            if (Machine.CurWP < 0 || time >= waypoints[Machine.CurWP].Time)
            {
                // A negative CurWP means no waypoint has been reached yet, so the catcher leaves
                // at once; the short-circuit keeps the negative index from being read.
                this.NextState();
            }
            // Returning here means the charger check below is skipped while patrolling or alarmed.
            return;
        }
        
        // No state switch -> Just idle here
        if (
            Machine.UseCharger != null && 
            Machine.UseCharger.IsPowered && 
            !Machine.UseCharger.IsBroken &&
            time >= Machine.DefaultGuardTime)
        {
            Machine.ChangeState(Machine.GetState<CatcherCharging>());
            return;
        }
    }

    /// <summary>
    /// A usable charger wins over the next waypoint, so charging is the default when leaving a
    /// guard spot.
    /// </summary>
    protected void NextState()
    {
        // Go to charger
        // Also, default guard state is charging

        if (
            Machine.UseCharger != null && 
            Machine.UseCharger.IsPowered && 
            !Machine.UseCharger.IsBroken)
        {
            Machine.ChangeState(Machine.GetState<CatcherCharging>());
        }
        // Move to next WP
        else
        {
            Machine.ChangeState(Machine.GetState<CatcherMoveToNextWP>());
        }

        return;
    }

    public override void Stop()
    {
        Machine.AnimGuard = false;
    }
}
