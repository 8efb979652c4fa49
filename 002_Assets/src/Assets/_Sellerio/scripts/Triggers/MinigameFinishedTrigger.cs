/*
 * When triggered, fires MinigameFinishedEvent and then a puzzle-solved pager message with a
 * timeout of 3.
 */
using Assets.Scripts.Events;

using UnityEngine;

public class MinigameFinishedTrigger : Triggerable
{
    protected override bool DoTrigger(int triggerState, GameObject sender)
    {
        var data = new MinigameFinishedEvent(this);
        EventManager.FireEvent(data);

        EventManager.FireEvent(new PagerMessageEvent(this){
            MessageType = PagerMessageType.PuzzleSolved,
            TimeOut = 3,
        });

        return true;
    }
}
