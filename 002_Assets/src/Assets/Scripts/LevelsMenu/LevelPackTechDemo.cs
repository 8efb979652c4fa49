/*
 * Defines a three-level tech demo with only localization keys set, leaving scene names null and
 * par times and bonuses zero.
 */
using System.Collections.Generic;

public class LevelPackTechDemo : LevelPack
{
	protected override void InitSingleton()
	{
		#region TECH DEMO

		Levels = new List<GameLevel>(3);
		Levels.Add(new GameLevel() { NameID = "MAINMENU_TUTORIAL" });
		Levels.Add(new GameLevel() { NameID = "MAINMENU_CONTROLSTATION" });
		Levels.Add(new GameLevel() { NameID = "MAINMENU_WAREHOUSE" });

		#endregion

		base.InitSingleton();
	}
}
