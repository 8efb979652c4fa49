/*
 * Moves this object's CharacterMovement toward the Sellerio given to Follow. Speed eases up to the
 * requested value when the target is far, and down to zero when it is within maxDistance on x.
 * Follow and Stop also register and unregister this object as a follower of that Sellerio.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterMovement))]
public class FollowSellerio : GameBaseBehaviour
{
    private CharacterMovement movement;

    private Sellerio target;
    private float currentSpeed;
    private float moveSpeed;

    public float maxDistance = 1.5f;
    private float accelerationTime = 1;

    private void Start()
    {
        movement = GetComponent<CharacterMovement>();
    }

    private void Update()
    {
        if (target == null) return;

        // Only the horizontal gap counts, so a Sellerio straight above is treated as close.
        float distance = Mathf.Abs(target.transform.position.x - transform.position.x);

        if (distance < maxDistance)
        {
            // Already stopped and close: return early so no MoveTo is issued.
            if (currentSpeed == 0) return;

            // Speed changes by moveSpeed/accelerationTime per second. With a speed of 4 and the
            // fixed 1 s, a full stop or full speed takes one second, and the movement keeps
            // targeting Sellerio while slowing.
            currentSpeed -= (moveSpeed/accelerationTime)*Time.deltaTime;

            if (currentSpeed <= 0)
            {
                currentSpeed = 0;
                movement.Stop();
                return;
            }

        }
        else
        {
           if (currentSpeed < moveSpeed)
           {
                currentSpeed += (moveSpeed / accelerationTime) * Time.deltaTime;
                if (currentSpeed >= moveSpeed)
                {
                    currentSpeed = moveSpeed;
                }
           }
        }

        movement.MoveSpeed = currentSpeed;
        movement.MoveTo(target.transform.position);
    }

    public void Follow(Sellerio sellerio, float speed)
    {
        // Following the same Sellerio again does nothing; switching first detaches from the
        // previous one. currentSpeed is kept, so the new chase starts at the current speed.
        if (target == sellerio) return;
        if (target != null) Stop();

        target = sellerio;
        moveSpeed = speed;
        sellerio.AddFollower(gameObject);
    }

    public void Stop()
    {
        if (target != null)
        {
            target.RemoveFollower(gameObject);
            target = null;
            movement.Stop();
        }
    }
}
