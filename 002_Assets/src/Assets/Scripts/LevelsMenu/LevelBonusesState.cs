/// <summary>
/// Three counts for a level's bonuses: total, unlocked and locked.
/// </summary>
public struct LevelBonusesState
{
	public int Count;
	public int Unlocked;
	public int Locked;
}
