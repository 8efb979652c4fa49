/*
 * One-shot timer: KillSellerio arms it, Update adds up frame time and fires SellerioKilledEvent
 * once the delay is reached, then the state moves to Finished.
 */
using UnityEngine;

public class KillSellerioWithDelay : GameBaseBehaviour
{
    [SerializeThis]
    protected float time = 0.0f;
    [SerializeThis]
    protected KillSellerioState state = KillSellerioState.Ready;
    protected enum KillSellerioState
    {
        Ready,
        Waiting,
        Finished
    }

    [SerializeThis]
    protected float delay;
    [SerializeField]
    protected float defaultDelay = 2.0f;

    protected override void Awake()
    {
        base.Awake();

        if(this.IsBeingDeserialized())
            return;

        state = KillSellerioState.Ready;
    }

    public void KillSellerio()
    {
        KillSellerio(defaultDelay);
    }

    public void KillSellerio(float delay)
    {
        // Only the first call arms the timer; calls made while it is Waiting or after it is
        // Finished are ignored.
        if (state != KillSellerioState.Ready) return;
        this.delay = delay;
        state = KillSellerioState.Waiting;
    }

    protected void Update()
    {
        if (LevelSerializer.IsDeserializing)
            return;

        if (state != KillSellerioState.Waiting) return;
        // time is never reset, so it counts up from its saved value.
        time += Time.deltaTime;
        if (time >= delay)
        {
            state = KillSellerioState.Finished;
            EventManager.FireEvent(new SellerioKilledEvent(this));
        }
    }
}
