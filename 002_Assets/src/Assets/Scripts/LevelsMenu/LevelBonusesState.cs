/// <summary> The bonuses (woblings) of a level: how many there are, how many the player has saved and how many not yet. </summary>
public struct LevelBonusesState
{
	public int Count;
	public int Unlocked;
	public int Locked;
}
