using UnityEngine;

public class KillSellerioOnHit : GameBaseBehaviour
{
    void OnCollisionEnter(Collision collision)
    {
        var hitBody = collision.rigidbody;
        if (hitBody != null)
        {
            var assembly = hitBody.GetComponent<Sellerio>();
            if (assembly != null && !(assembly.CurrentState is SellerioKilledByDriller))
            {
                assembly.ChangeState(assembly.GetState<SellerioKilledByDriller>());
            }
        }
    }
}
