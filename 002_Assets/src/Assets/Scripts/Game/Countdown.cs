/*
 * A KillSellerioWithDelay that, while IsEnabled, tracks the level's par time against the elapsed
 * level time. Once the time runs out it triggers the base-class kill, and until then it posts the
 * remaining time to the pager about once per second.
 */
using System;
using UnityEngine;
using Assets.Scripts.Events;

public class Countdown : KillSellerioWithDelay {

    public bool IsEnabled = false;

    private double _time = 0;

    public TimeSpan RemainingTime
    {
        get
        {
            // Par time for the current level minus elapsed level time; it becomes negative once
            // par is exceeded.
            return Singleton<LevelPack>.Instance.GetParTime(Singleton<GameManager>.Instance.CurrentLevelIndex) - GameState.CurrentLevelTime;
        }
    }

    protected void Update()
    {
        base.Update();

        if (!IsEnabled)
        {
            return;
        }

        if (LevelSerializer.IsDeserializing)
        {
            return;
        }

        _time += Time.deltaTime;


        if (RemainingTime < TimeSpan.Zero)
        {
            // The kill starts only from the base Ready state, so it is not restarted on later
            // frames.
            if(this.state == KillSellerioState.Ready)
            {
                KillSellerio();
            }
        }
        else if(_time > 1)
        {
            // Subtracting 1 instead of zeroing keeps the fraction, so 1.02 seconds leaves 0.02 and
            // the ticks do not drift.
            _time -= 1;
            // Minutes and seconds are zero-padded to two digits; 65 seconds left shows as 01:05.
            EventManager.FireEvent(new PagerMessageEvent(this)
            {
                Message = "Remaining time: " + (RemainingTime.Minutes < 10 ? "0" : string.Empty) + RemainingTime.Minutes.ToString() + ":" + (RemainingTime.Seconds < 10 ? "0" : string.Empty) + RemainingTime.Seconds.ToString() + "\n",
                TimeOut = 0.25f,
                DisableAnimation = true,
                MessageType = PagerMessageType.Countdown
            });
        }
    }
}
