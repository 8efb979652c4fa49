/*
 * Puts a Sellerio whose rigidbody collides with this object into SellerioKilledByDriller, skipping
 * one already in that state so the state is not re-entered.
 */
using UnityEngine;

public class KillSellerioOnHit : GameBaseBehaviour
{
    void OnCollisionEnter(Collision collision)
    {
        var hitBody = collision.rigidbody;
        if (hitBody != null)
        {
            var sellerio = hitBody.GetComponent<Sellerio>();
            if (sellerio != null && !(sellerio.CurrentState is SellerioKilledByDriller))
            {
                sellerio.ChangeState(sellerio.GetState<SellerioKilledByDriller>());
            }
        }
    }
}
