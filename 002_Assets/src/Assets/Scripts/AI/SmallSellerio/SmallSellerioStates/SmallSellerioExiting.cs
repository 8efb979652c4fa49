/*
 * Walks the small Sellerio to a given exit using its CharacterMovement at the machine's moveSpeed,
 * and halts when the state ends; Start must run before Stop because Start fetches the movement
 * component.
 */
using UnityEngine;

using Solvino.Extensions;

public class SmallSellerioExiting : SmallSellerioState
{
    private Exit target;
    private CharacterMovement movement;

    public SmallSellerioExiting(SmallSellerio machine, Exit target)
        : base(machine)
    {
        this.target = target;
    }

    public override void Start()
    {
        movement = Machine.GetComponent<CharacterMovement>();
        movement.MoveSpeed = Machine.moveSpeed;
        movement.MoveTo(target.CachedTransform.position, RotationType.Through180, true);
    }

    public override void Stop()
    {
        movement.Stop();
    }
}
