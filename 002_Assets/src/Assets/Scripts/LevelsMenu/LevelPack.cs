/*
 * Holds an ordered list of levels and a current level index, and answers menu queries about the
 * current level or about any level by index. Progress such as unlock state, best time, score and
 * collected bonuses is looked up in GameState by the same list index. Subclasses fill Levels
 * before calling the base InitSingleton, which pairs thumbnails with levels and resets the current
 * index to zero.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class GameLevel
{
	/// <summary>
	/// Name of level's scene
	/// </summary>
	public string SceneName;

	/// <summary>
	/// Name used in UI menus, localized in I2Language
	/// </summary>
	public string NameID;

	/// <summary>
	/// Thumbnail used in LevelsMenuPopup
	/// </summary>
	public Material Thumbnail;

	/// <summary>
	/// How much bonuses are inside this level
	/// </summary>
	public int BonusesCount;

	/// <summary>
	/// Point in time, after which a player should get a silver/bronze medal
	/// </summary>
	public TimeSpan ParTime;

	public string Description;
}

public class LevelPack : Singleton<LevelPack>
{
	public Material[] Thumbnails;
	public List<GameLevel> Levels;

	public int LevelIndex { get; protected set; }

	protected override void InitSingleton()
	{
		if (Levels != null)
		{
			for (int i = 0; i < Levels.Count; ++i)
			{
				// Thumbnails are matched to levels by position, so Thumbnails needs at least as
				// many entries as Levels, or this indexing throws.
				Levels[i].Thumbnail = Thumbnails[i];
			}
		}
		LevelIndex = 0;
	}

	internal string GetActiveLevelID()
	{
		return Levels[LevelIndex].NameID;
	}

	internal Material GetActiveLevelMaterial()
	{
		return Levels[LevelIndex].Thumbnail;
	}

	internal bool IsActiveLevelUnlocked()
	{
		return GameState.IsLevelUnlocked(LevelIndex);
	}

	internal TimeSpan GetActiveLevelBestTime()
	{
		return GameState.GetLevelBestTime(LevelIndex);
	}
	
	internal int GetActiveLevelBestScore()
	{
		return GameState.GetLevelBestScore(LevelIndex);
	}
	
	internal int GetActiveLevelBestCollectibles()
	{
		return GameState.GetLevelCollectedCount(LevelIndex);
	}
	
	internal int GetActiveLevelSceneIndex()
	{
		// The scene build index is the list index offset by the game manager's first level index;
		// for example, list index 2 with FirstLevelIndex 3 gives scene 5.
		return LevelIndex + Singleton<GameManager>.Instance.FirstLevelIndex;
	}

	internal int GetActiveLevelIndex()
	{
		return LevelIndex;
	}

	internal bool SetActiveLevelIndex(int index)
	{
		// An out-of-range index leaves the current level unchanged and reports false.
		if (index < 0 || index >= Levels.Count)
			return false;

		LevelIndex = index;
		return true;
	}

	internal bool NextLevelAvailable()
	{
		return LevelIndex + 1 < Levels.Count;
	}

	internal bool PrevLevelAvailable()
	{
		return LevelIndex - 1 >= 0;
	}

	internal bool TrySwitchToNextLevel()
	{
		// At either end the Try methods return false and do not wrap around.
		if (LevelIndex + 1 < Levels.Count)
		{
			++LevelIndex;
			return true;
		}

		return false;
	}

	internal bool TrySwitchToPreviousLevel()
	{
		if (LevelIndex - 1 >= 0)
		{
			--LevelIndex;
			return true;
		}

		return false;
	}
	
	internal string GetLevelName(int idx)
	{
		if (idx < 0 || idx >= Levels.Count)
			return string.Empty;

		return Language.Get(Levels[idx].NameID);
	}
	
	internal int GetBonusesCount(int idx)
	{
		if (idx < 0 || idx >= Levels.Count)
			return 0;

		return Levels[idx].BonusesCount;
	}

	public int GetTotalBonusesCount()
	{
		int total = 0;
		for (int i = 0; i < Levels.Count; i++)
		{
			total += Levels[i].BonusesCount;
		}
		return total;
	}

	public int GetTotalLevelsCount()
	{
		return Levels.Count;
	}

	internal TimeSpan GetParTime(int idx)
	{
		if (idx < 0 || idx >= Levels.Count)
			return TimeSpan.Zero;

		return Levels[idx].ParTime;
	}
	
	internal LevelBonusesState GetActiveLevelBonusesState()
	{
		LevelBonusesState state = new LevelBonusesState();
		state.Count = GetBonusesCount(GetActiveLevelIndex());
		state.Unlocked = GameState.GetLevelCollectedCount(GetActiveLevelIndex());
		// Locked is the remainder; for example, 5 bonuses with 2 collected gives 3 locked.
		state.Locked = state.Count - state.Unlocked;
		return state;
	}
}
