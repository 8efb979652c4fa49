/*
 * Writes level and wobling progress, each as a count out of the level pack's totals, onto the back
 * of the main flip live tile.
 */
using UnityEngine;

public class LiveTilesManager
{
	public static void UpdateLiveTile(int levels, int woblings)
	{
		int levelsMax = Singleton<LevelPack>.Instance.GetTotalLevelsCount();
		int woblingsMax = Singleton<LevelPack>.Instance.GetTotalBonusesCount();
		WPLiveTiles.Tiles.UpdateMainFlipTile(new WPLiveTiles.TileData { BackTitle = "Sellerio", BackContent = "Levels " + levels + "/" + levelsMax + "\nWoblings " + woblings + "/" + woblingsMax });
	}
}
