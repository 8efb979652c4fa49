/*
 * Defines the first episode's eight levels with scene names, localization keys, par times in
 * seconds and bonus counts. It then lets the base class attach thumbnails and reset the current
 * level.
 */
using System.Collections.Generic;
using System;

public class LevelPackEpisode1 : LevelPack
{
	protected override void InitSingleton()
	{
		#region NORTH

		Levels = new List<GameLevel>(8);
		// Levels without a BonusesCount initializer keep zero, so the first and last levels add
		// nothing to the total bonus count.
		Levels.Add(new GameLevel() { SceneName = "Ep1-Lvl01", NameID = "MAINMENU_L01", ParTime = TimeSpan.FromSeconds(150) });
		Levels.Add(new GameLevel() { SceneName = "Ep1-Lvl02", NameID = "MAINMENU_L02", ParTime = TimeSpan.FromSeconds(210), BonusesCount = 5 });
		Levels.Add(new GameLevel() { SceneName = "Ep1-Lvl03", NameID = "MAINMENU_L03", ParTime = TimeSpan.FromSeconds(240), BonusesCount = 3 });
		Levels.Add(new GameLevel() { SceneName = "Ep1-Lvl04", NameID = "MAINMENU_L04", ParTime = TimeSpan.FromSeconds(360), BonusesCount = 3 });

		Levels.Add(new GameLevel() { SceneName = "Ep1-Lvl05", NameID = "MAINMENU_L05", ParTime = TimeSpan.FromSeconds(480), BonusesCount = 4 });
		Levels.Add(new GameLevel() { SceneName = "Ep1-Lvl06", NameID = "MAINMENU_L06", ParTime = TimeSpan.FromSeconds(540), BonusesCount = 2 });
		Levels.Add(new GameLevel() { SceneName = "Ep1-Lvl07", NameID = "MAINMENU_L07", ParTime = TimeSpan.FromSeconds(660), BonusesCount = 2 });
		Levels.Add(new GameLevel() { SceneName = "Ep1-Lvl08", NameID = "MAINMENU_L08", ParTime = TimeSpan.FromSeconds(300) });

		#endregion

		base.InitSingleton();
	}
}
