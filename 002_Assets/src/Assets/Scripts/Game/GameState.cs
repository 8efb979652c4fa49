/*
 * Keeps all persistent progress and settings in one static GameStateData, which the static
 * constructor loads from PlayerPrefs the first time the class is used. Loading decrypts a base64
 * string with EncryptionHelper and deserializes it, and any failure falls back to defaults.
 * Getters, setters and Update methods work only on the in-memory data. Nothing reaches PlayerPrefs
 * until SaveData runs, which UnlockAchievement triggers by itself. Per-level records are created
 * on demand in LevelStates, and the Update methods keep the better of the stored and the new
 * value.
 */
using System;
using Assets.Scripts.Managers;
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;


public class GameState
{
	protected const string PlayerPrefsKey = "SellerioState";
	/// <summary>
	/// This passphrase is used for both Encrypt and Decrypt. If it changes, existing saves no
	/// longer load and LoadData starts from defaults.
	/// </summary>
	protected const string PlayerPrefsPass = "<save-encryption-key>";
	
	/// <summary>
	/// A per-level record. A new one starts unlocked with a zero time, a zero score and zero
	/// collectible counts; a BestTime of zero means no time has been recorded yet.
	/// </summary>
	[Serializable] protected class LevelState
	{
		public bool Unlocked;
		public TimeSpan BestTime;
		public int BestScore;
		public int BestCollectibles;
		public int OverallCollectibles;
		public LevelState()
		{
			Unlocked = true;
			BestTime = TimeSpan.Zero;
			BestScore = 0;
			BestCollectibles = 0;
			OverallCollectibles = 0;
		}
	
	}
	
	/// <summary>
	/// The root object, serialized as a whole. Its constructor defaults also apply whenever loading
	/// fails.
	/// </summary>
	[Serializable] protected class GameStateData
	{
		public Dictionary<int, LevelState> LevelStates;
		

		public TimeSpan CurrentLevelTime;
		public List<Achievement> Achievements { get; protected internal set; }
		public int CurrentLevel;
		public int MusicVolume;
		public int SfxVolume;
		public bool UseSpecularShaders;
		public bool UsePostprocessEffects;
		public int GameMode;
		public bool UnlockGfxOptions;
		public bool AutoLogin;
		
		public GameStateData()
		{
			LevelStates = new Dictionary<int, LevelState>() ;
			
			CurrentLevelTime = TimeSpan.Zero;
			// Starts at -1 until a level is assigned through CurrentLevel.
			CurrentLevel = -1;
			MusicVolume = 90;
			SfxVolume = 100;
			GameMode = 0;
			UseSpecularShaders = false;
			UsePostprocessEffects = false;
			UnlockGfxOptions = false;
			AutoLogin = false;
		}
	}
	
	protected static GameStateData gameData;

	/// <summary>
	/// Runs once, before any static member is first used, so gameData is assigned before the public
	/// members touch it.
	/// </summary>
	static GameState()
	{
		LoadData();
	}
	
	
	protected static void LoadData()
	{
		if (!PlayerPrefs.HasKey(PlayerPrefsKey))
		{
			gameData = new GameStateData();
		} else
		{
			try
			{
				string base64String = PlayerPrefs.GetString(PlayerPrefsKey);
				
				// Any exception from decrypting or deserializing is caught below.
				var bytes = EncryptionHelper.Decrypt(base64String, PlayerPrefsPass);
				
				gameData = (GameStateData)WinRT.WinRT_Helper.Deserialize(bytes, typeof(GameStateData));
			} catch (System.Exception e)
			{
				if (Debug.isDebugBuild)
				{
					Debug.LogException(e);
				}
				// An unreadable save is replaced by defaults in memory. The old string stays in
				// PlayerPrefs until the next SaveData overwrites it.
				gameData = new GameStateData();
			}
		}

		// This runs after both branches, so fresh defaults and saves without achievements both get
		// the full list. A loaded list that has entries is kept as it is.
		if (gameData.Achievements == null || gameData.Achievements.Count == 0) {
			gameData.Achievements = InitializeAchievements();
		}
	}
	
	/// <summary>
	/// Builds the twelve default achievements with ids 1 to 12. UnlockAchievement and
	/// GetAchievement(uint) look them up by these ids.
	/// </summary>
	private static List<Achievement> InitializeAchievements() {
		List<Achievement> unlocked = new List<Achievement>();

		unlocked.Add(new Achievement(AchievementType.ObeyedOrders, 1, "Obeyed Orders", 
            "Complete the level \"Obeyed Orders\"", 15, false, false, "picurl/0"));
		unlocked.Add(new Achievement(AchievementType.SmallSavior, 2, "Small Savior", 
            "Complete the level \"Small Savior\"", 15, false, false, "picurl/0"));
		unlocked.Add(new Achievement(AchievementType.DangerousDrillings, 3, "Dangerous Drillings",
            "Complete the level \"Dangerous Drillings\"", 15, false, false, "picurl/0"));
		unlocked.Add(new Achievement(AchievementType.PartedPathways, 4, "Parted Pathways", 
            "Complete the level \"Parted Pathways\"", 15, false, false, "picurl/0"));
		unlocked.Add(new Achievement(AchievementType.AbhorrentAbyss, 5, "Abhorrent Abyss", 
            "Complete the level \"Abhorrent Abyss\"", 15, false, false, "picurl/0"));
		unlocked.Add(new Achievement(AchievementType.TeslaTrouble, 6, "Tesla Trouble", 
            "Complete the level \"Tesla Trouble\"", 15, false, false, "picurl/0"));
		unlocked.Add(new Achievement(AchievementType.TrickyTunnels, 7, "Tricky Tunnels", 
            "Complete the level \"Tricky Tunnels\"", 15, false, false, "picurl/0"));
		unlocked.Add(new Achievement(AchievementType.CruelConfrontation, 8, "Cruel Confrontation", 
            "Complete the level \"Cruel Confrontation\"", 15, false, false, "picurl/0")); 
		unlocked.Add(new Achievement(AchievementType.AFriendInNeed, 9, "A Friend in Need", 
            "Save one Wobling", 10, false, false, "picurl/0"));
		unlocked.Add(new Achievement(AchievementType.TheGreatEscape, 10, "The Great Escape", 
            "Save all Woblings", 30, false, false, "picurl/0"));
		unlocked.Add(new Achievement(AchievementType.Birdie, 11, "Birdie", 
            "Finish one level under par time", 10, false, false, "picurl/0"));
		unlocked.Add(new Achievement(AchievementType.Condor, 12, "Condor", 
            "Finish all levels under par time", 30, false, false, "picurl/0"));

		return unlocked;
	}
	
	
	/// <summary>
	/// Serializes gameData, encrypts it to base64, stores it under PlayerPrefsKey and flushes
	/// PlayerPrefs. A failure is logged in every build, not only in debug builds.
	/// </summary>
	public static void SaveData()
	{
		try
		{
			byte[] bytes = WinRT.WinRT_Helper.Serialize(gameData);
			
			string newbase64 = EncryptionHelper.Encrypt(bytes, PlayerPrefsPass);
			
			PlayerPrefs.SetString(PlayerPrefsKey, newbase64);
			
			PlayerPrefs.Save();
			
			if (Debug.isDebugBuild)
			{
				Debug.Log("Game State Saved");
			}
		} catch (Exception ex)
		{
			Debug.Log("Could not save game: " + ex);
		}
	}

    /// <summary>
    /// Returns the live list, so changes to its items alter the state that SaveData writes.
    /// </summary>
    public static List<Achievement> GetAchievements()
    {
		return gameData.Achievements;
    }
	
	/// <summary>
	/// An achievement with this id must exist, because First throws when none matches, unlike
	/// GetAchievement, which returns null. The state is saved straight away.
	/// </summary>
	public static void UnlockAchievement(uint id) {
		gameData.Achievements.First(a => a.Id.Equals(id)).IsEarned = true;
		SaveData();
	}
	
	public static Achievement GetAchievement(uint id) {
		return gameData.Achievements.FirstOrDefault(a => a.Id.Equals(id));
	}
	
	public static Achievement GetAchievement(AchievementType type) {
		return gameData.Achievements.FirstOrDefault(a => a.AchievementType.Equals(type));
	}

	#region Level progression related functions
	
	public static bool IsLevelUnlocked(int idx)
	{
		// Return always true. Progression data not in use.
		return true;
	}
	
	/// <summary>
	/// Creates the record on demand; a new record starts unlocked before the given value is
	/// applied. The change is not saved until SaveData runs.
	/// </summary>
	public static void SetLevelUnlocked(int idx, bool unlocked)
	{
		LevelState levelState;
		if (!gameData.LevelStates.TryGetValue(idx, out levelState))
		{
			levelState = new LevelState();
			gameData.LevelStates[idx] = levelState;
		}
		
		levelState.Unlocked = unlocked;
	}
	
	/// <summary>
	/// An unknown level reports TimeSpan.Zero, the same value that means no time has been recorded.
	/// </summary>
	public static System.TimeSpan GetLevelBestTime(int idx)
	{
		LevelState levelState;
		return (gameData.LevelStates.TryGetValue(idx, out levelState)) ? levelState.BestTime : System.TimeSpan.Zero;
	}
	
	/// <summary>
	/// Example: with no record, 95 s is stored. With 90 s stored, 75 s replaces it and 100 s is
	/// ignored. A stored zero is always replaced.
	/// </summary>
	public static void UpdateLevelBestTime(int idx, System.TimeSpan bestTime)
	{
		LevelState levelState;
		if (!gameData.LevelStates.TryGetValue(idx, out levelState))
		{
			levelState = new LevelState();
			levelState.BestTime = bestTime;
			gameData.LevelStates[idx] = levelState;
		} else
		{
			if (levelState.BestTime == TimeSpan.Zero || levelState.BestTime > bestTime)
				levelState.BestTime = bestTime;
		}
		
		// Fires on every call with the submitted time and the level index, whether or not the time
		// became the new best.
		EventManager.FireEvent(new EventSubmitLevelTime(null, bestTime, idx));
	}
	
	public static System.TimeSpan CurrentLevelTime
	{
		get { return gameData.CurrentLevelTime; }
		set { gameData.CurrentLevelTime = value; }
	}
	
	public static int CurrentLevel
	{
		get { return gameData.CurrentLevel; }
		set { gameData.CurrentLevel = value; }
	}
	
	public static int GetLevelCollectedCount (int level)
	{
		LevelState levelState;
		return gameData.LevelStates.TryGetValue (level, out levelState) ? levelState.BestCollectibles : 0;
	}
	
	/// <summary>
	/// A level without a record stores the given count even if it is zero. After that, only a
	/// higher count replaces it: with 3 stored, 5 replaces it and 2 is ignored.
	/// </summary>
	public static void UpdateLevelBestCollectibles (int level, int collectibles)
	{
		LevelState levelState;
		if (!gameData.LevelStates.TryGetValue (level, out levelState)) {
			levelState = new LevelState ();
			levelState.BestCollectibles = collectibles;
			gameData.LevelStates [level] = levelState;
		} else {
			//if best collectibles less than collectibles, update
			if (collectibles > levelState.BestCollectibles)
				levelState.BestCollectibles = collectibles;
		}
	}
	
	/// <summary>
	/// Returns true when the record was created or raised, so callers can tell whether anything
	/// changed; an equal or lower count returns false.
	/// </summary>
	public static bool UpdateLevelOverallCollectibles (int level, int collectibles)
	{
		LevelState levelState;
		if (!gameData.LevelStates.TryGetValue (level, out levelState)) {
			levelState = new LevelState ();
			levelState.OverallCollectibles = collectibles;
			gameData.LevelStates [level] = levelState;
			return true;
		} else {
			//if overall collectibles less than collectibles, update
			if (collectibles > levelState.OverallCollectibles) {
				levelState.OverallCollectibles = collectibles;
				return true;
			}
			return false;
		}
	}
	
	public static int GetLevelBestScore(int level)
	{
		LevelState levelState;
		int bestScore = 0;
		if (gameData.LevelStates.TryGetValue(level, out levelState))
			bestScore = levelState.BestScore;
		return bestScore;
	}
	
	/// <summary>
	/// Follows the same rule as the collectible updates: a new record takes the score as given, and
	/// an existing record only grows.
	/// </summary>
	public static void UpdateLevelBestScore(int level, int score)
	{
		LevelState levelState;
		if (!gameData.LevelStates.TryGetValue(level, out levelState))
		{
			levelState = new LevelState();
			levelState.BestScore = score;
			gameData.LevelStates[level] = levelState;
		}
		else if (score > levelState.BestScore)
			levelState.BestScore = score;
	}

	/// <summary>
	/// This property and the ones below read and write gameData directly and do not save.
	/// </summary>
	public static int SfxVolume
	{
		get { return gameData.SfxVolume; }
		set { gameData.SfxVolume = value; }
	}

	public static int MusicVolume
	{
		get { return gameData.MusicVolume; }
		set { gameData.MusicVolume = value; }
	}
	#endregion

	#region Game mode related functions
	public static int GameMode
	{
		get { return gameData.GameMode; }
		set { gameData.GameMode = value; }
	}
	#endregion
	
	#region Graphics settings functions
	public static bool UseSpecularShaders
	{
		get { return gameData.UseSpecularShaders; }
		set { gameData.UseSpecularShaders = value; }
	}
	
	public static bool UsePostprocessEffects
	{
		get { return gameData.UsePostprocessEffects; }
		set { gameData.UsePostprocessEffects = value; }
	}
	#endregion
	
	#region New right Gfx options
	public static bool UnlockGfxOptions
	{
		get { return gameData.UnlockGfxOptions; }
		set {gameData.UnlockGfxOptions = value; }
	}
	#endregion
	
	#region Autologin functions
	public static bool AutoLogin
	{
		get { return gameData.AutoLogin; }
		set { gameData.AutoLogin = value; }
	}
	#endregion
}
