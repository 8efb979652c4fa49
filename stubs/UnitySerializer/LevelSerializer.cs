// Stand-in for Unity Serializer's LevelSerializer, JSONLevelSerializer and SaveEntry (the Unity Serializer plug-in is not
// available): SaveGame keeps the snapshot of the live level (LevelData) under the player's name, newest first, at most
// MaxGames, in memory and in PlayerPrefs. Loading one raises LevelLoading, reloads its level with IsDeserializing set, puts
// the snapshot back once the level is built, and a frame later clears IsDeserializing, sends OnDeserialized to the stored
// objects and raises Deserialized. Checkpoint keeps one more snapshot in PlayerPrefs, apart from the saved games, until DeleteCheckpoint.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Never read in this stub. In Unity Serializer, setting it compresses the saved data.
/// </summary>
public static class LevelSerializer
{
    private const string SavedGamesKey = "LevelSerializer.SavedGames", CheckpointKey = "LevelSerializer.Checkpoint";

    public static event Action Deserialized;
    public static event Action<string> LevelLoading;

    public static string PlayerName = "";
    public static int MaxGames = 20;
    public static bool SaveResumeInformation = true;
    public static bool AsyncSceneLoad;
    public static bool useCompression;
    public static bool IsDeserializing { get; private set; }

    public static readonly SavedGameIndex SavedGames = new SavedGameIndex(PlayerPrefs.GetString(SavedGamesKey, ""));

    public static bool SaveGameExists
    {
        get { return SavedGames[PlayerName].Count > 0; }
    }

    public static void SaveGame(string name)
    {
        var games = SavedGames[PlayerName];
        games.Insert(0, Snapshot(name));
        if (games.Count > MaxGames)
            games.RemoveRange(MaxGames, games.Count - MaxGames);
        SaveDataToPlayerPrefs();
    }

    public static void Checkpoint()
    {
        PlayerPrefs.SetString(CheckpointKey, JsonSerializer.Serialize(Snapshot("Checkpoint")));
        PlayerPrefs.Save();
    }

    public static void DeleteCheckpoint()
    {
        PlayerPrefs.SetString(CheckpointKey, "");
        PlayerPrefs.Save();
    }

    public static void SaveDataToPlayerPrefs()
    {
        PlayerPrefs.SetString(SavedGamesKey, JsonSerializer.Serialize(SavedGames.games));
        PlayerPrefs.Save();
    }

    private static SaveEntry Snapshot(string name)
    {
        var when = DateTime.Now;
        return new SaveEntry
        {
            Name = name, When = when, Caption = name + " " + when.ToString("yyyy-MM-dd HH:mm:ss"),
            Level = Application.loadedLevel, LevelName = Application.loadedLevelName, Data = LevelData.Capture()
        };
    }

    internal static void Load(SaveEntry entry)
    {
        IsDeserializing = true;
        if (LevelLoading != null)
            LevelLoading(entry.LevelName);
        var loader = new GameObject("LevelSerializer Loader").AddComponent<Loader>();
        UnityEngine.Object.DontDestroyOnLoad(loader.gameObject);
        loader.data = entry.Data;
        loader.oldLevel = new GameObject("LevelSerializer Old Level");
        if (AsyncSceneLoad)
            Application.LoadLevelAsync(entry.Level);
        else
            Application.LoadLevel(entry.Level);
    }

    public class SavedGameIndex
    {
        internal readonly Dictionary<string, List<SaveEntry>> games;

        internal SavedGameIndex(string stored)
        {
            games = stored == "" ? new Dictionary<string, List<SaveEntry>>() : JsonSerializer.Deserialize<Dictionary<string, List<SaveEntry>>>(stored);
        }

        public List<SaveEntry> this[string playerName]
        {
            get
            {
                List<SaveEntry> list;
                if (!games.TryGetValue(playerName, out list))
                    games[playerName] = list = new List<SaveEntry>();
                return list;
            }
        }
    }

    // Waits until the old level is gone (the marker object died with it), restores, and finishes a frame later so that
    // objects the snapshot activated start while IsDeserializing is still set.
    private class Loader : MonoBehaviour
    {
        internal string data;
        internal GameObject oldLevel;
        private List<GameObject> restored;

        private void Update()
        {
            if (oldLevel != null)
                return;
            if (restored == null)
            {
                restored = LevelData.Restore(data);
                return;
            }
            IsDeserializing = false;
            foreach (var go in restored)
                if (go != null)
                    go.SendMessage("OnDeserialized", SendMessageOptions.DontRequireReceiver);
            Destroy(gameObject);
            if (Deserialized != null)
                Deserialized();
        }
    }
}

public class SaveEntry
{
    public string Name { get; set; }
    public string Caption { get; set; }
    public DateTime When { get; set; }
    public int Level { get; set; }
    public string LevelName { get; set; }
    public string Data { get; set; }

    public void Load()
    {
        LevelSerializer.Load(this);
    }
}

public static class JSONLevelSerializer
{
    public static void SaveGame(string name)
    {
        LevelSerializer.SaveGame(name);
    }
}
