/*
 * Switches a colliding body's RagdollSwitcher into ragdoll mode and, when this object has a
 * KillSellerioWithDelay and the body has a Sellerio, calls KillSellerio.
 */
using UnityEngine;

public class RagdollOnCollision : GameBaseBehaviour
{
    [SerializeField]
    private bool onlyOnce;

    /// <summary>
    /// Set on the first switch; with onlyOnce it blocks later collisions, and it is tagged for
    /// saving.
    /// </summary>
    [SerializeThis]
    private bool used;

    private KillSellerioWithDelay sellerioKiller;

    [SerializeThis]
    private bool isEnabled = true;

    public bool IsEnabled
    {
        get { return isEnabled; }
        set { isEnabled = value; }
    }

    protected override void Awake()
    {
        base.Awake();
        sellerioKiller = GetComponent<KillSellerioWithDelay>();
        
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (!isEnabled)
            return;

        if (onlyOnce && used)
            return;

        if (collision.rigidbody == null)
            return;

        var ragdoll = collision.rigidbody.GetComponent<RagdollSwitcher>();

        if (ragdoll == null)
            return;

        // Only a switch out of non-ragdoll counts, so hitting an already ragdolled body neither
        // marks used nor kills.
        if (!ragdoll.Ragdoll)
        {
            ragdoll.Ragdoll = true;
            used = true;

            if (sellerioKiller != null)
            {
                var sellerio = collision.rigidbody.GetComponent<Sellerio>();
                if (sellerio != null)
                {
                    sellerioKiller.KillSellerio();
                }
            }
        }
    }
}
