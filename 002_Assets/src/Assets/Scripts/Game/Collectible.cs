/*
 * A collectible object that adds itself to the static Collectibles registry in Awake and removes
 * itself in OnDestroy. Collect sets a saved flag and fires CollectibleCollectedEvent, but only on
 * the first call.
 */
using UnityEngine;

public class Collectible : GameBaseBehaviour {

    [SerializeThis]
    protected bool isCollected = false;

    [SerializeField]
    protected string collectibleId;

    public bool IsCollected
    {
        get
        {
            return this.isCollected;
        }
    }

    public string CollectibleId
    {
        get
        {
            return this.collectibleId;
        }
    }
    
    protected override void Awake()
    {
        base.Awake();
        Collectibles.Register(this);
    }

    private void OnDestroy()
    {
        Collectibles.Unregister(this);
    }

    public void Collect()
    {
        // Repeat calls return early, so the event is not raised again for an item already marked
        // collected.
        if (this.isCollected)
        {
            return;
        }
        this.isCollected = true;
        EventManager.FireEvent(new CollectibleCollectedEvent(this));
    }
}
