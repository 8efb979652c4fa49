/// <summary>
/// Gameplay notifications built on BaseEvent: level started, Sellerio killed, exit entered,
/// collectible collected, enemy destroyed, lift moving, minigame and hacking finished, and a power
/// generator enabled or disabled. Most carry only their sender. The collectible and generator
/// events pass the same object to the base as sender and also expose it as their payload.
/// </summary>
public class LevelStartedEvent : BaseEvent
{
    public LevelStartedEvent(object sender) : base(sender) { }
}

public class SellerioKilledEvent : BaseEvent
{
    public SellerioKilledEvent(object sender) : base(sender) { }
}

public class ExitEnteredEvent : BaseEvent
{
    public ExitEnteredEvent(object sender, Sellerio sellerio) : base(sender) { }
}

public class CollectibleCollectedEvent : BaseEvent
{
    /// <summary>
    /// The collectible is passed to the base as the sender too, so the sender and Collected are the
    /// same object.
    /// </summary>
    public CollectibleCollectedEvent(Collectible collected) : base(collected)
    {
        Collected = collected;
    }

    public Collectible Collected { get; private set; }
}

public class EnemyDestroyedEvent : BaseEvent
{
    public EnemyDestroyedEvent(object sender) : base(sender) { }
}

public class LiftMovingEvent : BaseEvent
{
    public LiftMovingEvent(object sender) : base(sender) { }
}

public class MinigameFinishedEvent : BaseEvent
{
    public MinigameFinishedEvent(object sender) : base(sender) { }
}

public class HackingFinished : BaseEvent
{
    public HackingFinished(object sender) : base(sender) { }
}

public class PowerGeneratorEnabled : BaseEvent
{
    public PowerGeneratorEnabled(PowerGenerator generator) : base(generator)
    {
        Generator = generator;
    }

    public PowerGenerator Generator { get; private set; }
}

public class PowerGeneratorDisabled : BaseEvent
{
    public PowerGeneratorDisabled(PowerGenerator generator) : base(generator)
    {
        Generator = generator;
    }

    public PowerGenerator Generator { get; private set; }
}
