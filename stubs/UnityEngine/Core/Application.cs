// Stand-in for Unity's Application and AsyncOperation: scene loading through the Host's scene registry, quit, paths.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public static class Application
    {
        internal static int level;
        internal static string levelName = "";
        internal static bool quit;
        internal static readonly List<(int index, AsyncOperation op, int frame)> loads = new List<(int, AsyncOperation, int)>();

        public static bool isPlaying { get { return true; } }
        public static int loadedLevel { get { return level; } }
        public static string loadedLevelName { get { return levelName; } }
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string persistentDataPath { get { return Host.PersistentDataPath; } }

        // LoadLevel loads at the end of the current frame; LoadLevelAsync completes at the end of a later frame (one load a frame, in order).
        public static void LoadLevel(int index) { loads.Add((index, null, Time.frameCount)); }
        public static AsyncOperation LoadLevelAsync(int index)
        {
            var op = new AsyncOperation();
            loads.Add((index, op, Time.frameCount));
            return op;
        }

        public static void Quit()
        {
            if (quit) return;
            quit = true;
            Runtime.Each("OnApplicationQuit", null, 0);
            PlayerPrefs.Save();
        }

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }
}
