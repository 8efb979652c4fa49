/// <summary>
/// Payload types for Sellerio actions. An abstract base with a protected constructor has subclasses
/// that carry a target floor (lift, and ladder, which reuses the lift's), a hiding spot index, or
/// an order action phase, each set in its constructor.
/// </summary>
public abstract class SellerioActionData
{
	protected SellerioActionData()
	{
	}
}


public class SellerioLiftActionData : SellerioActionData
{
    public int TargetFloor { get; protected set; }
	public SellerioLiftActionData(int targetFloor)
	{
		TargetFloor = targetFloor;
	}
}

public class SellerioLadderActionData : SellerioLiftActionData
{
    public SellerioLadderActionData(int targetFloor)
        : base(targetFloor)
	{
        
	}
}

public class SellerioHideActionData : SellerioActionData
{
    public int HidingSpot { get; protected set; }
	public SellerioHideActionData(int hidingSpot)
	{
        HidingSpot = hidingSpot;
	}
}

public class SellerioGetOrdersActionData : SellerioActionData
{
    public int ActionPhase { get; protected set; }
	public SellerioGetOrdersActionData(int actionPhase)
	{
        ActionPhase = actionPhase;
	}
}
