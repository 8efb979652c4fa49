/*
 * Raises SellerioKilledEvent when triggered, either at once or after Delay seconds counted in
 * Update. A three-step state (Ready, Waiting, Finished) makes it fire only once. The state and
 * elapsed time are serialized, and Awake skips the reset while a saved level loads, so a pending
 * countdown resumes.
 */
using Assets.Scripts.Events;

using UnityEngine;

public class KillSellerioOnTrigger : Triggerable
{
    [SerializeField]
    protected float Delay;

    [SerializeThis]
    protected KillSellerioState state;

    [SerializeField]
    protected bool onlySellerioTrigger = true;

    [SerializeThis]
    protected float time;

    protected enum KillSellerioState
    {
        Ready,
        Waiting,
        Finished
    }

    protected override void Awake()
    {
        base.Awake();

        if(this.IsBeingDeserialized())
            return;

        state = KillSellerioState.Ready;
    }

    protected override bool DoTrigger(int triggerState, GameObject sender)
    {
        if(state != KillSellerioState.Ready)
            return true;

        // A null sender, or one without a Sellerio component, is ignored but still returns true,
        // leaving the state Ready for a later trigger.
        if(onlySellerioTrigger)
        {
            if(sender == null)
                return true;

            var sellerio = sender.GetComponent<Sellerio>();

            if(sellerio == null)
                return true;
        }

        if(Delay > 0)
        {
            time = 0;
            state = KillSellerioState.Waiting;
        }
        else
            KillSellerio();

        return true;
    }

    protected void KillSellerio()
    {
        state = KillSellerioState.Finished;

        var data = new SellerioKilledEvent(this);
        EventManager.FireEvent(data);
    }

    void Update()
    {
        if(LevelSerializer.IsDeserializing)
            return;

        if(state != KillSellerioState.Waiting)
            return;

        time += Time.deltaTime;

        if(time >= Delay)
            KillSellerio();
    }
}
