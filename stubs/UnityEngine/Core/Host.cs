// Stand-in for the Unity player's own loop: the host API that registers and loads scenes and runs frames.
// A scene builder makes GameObjects in code; their Awake/OnEnable run when the builder returns (as Unity wakes a loaded
// scene), in the order the objects were made. Outside a build they run inside AddComponent/SetActive/Instantiate.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static partial class Host
    {
        internal static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static string persistentPath, resourcesPath;

        public static float FrameTime { get; set; } = 1f / 60f;
        public static bool DebugBuild { get; set; }
        public static bool QuitRequested { get { return Application.quit; } }

        // Application.persistentDataPath: set here, else env UNITY_PERSISTENT_DATA_PATH, else a folder in the temp dir.
        public static string PersistentDataPath
        {
            get { return persistentPath ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "UnityPersistentData"); }
            set { persistentPath = value; PlayerPrefs.Drop(); }
        }

        // The Resources folder: set here, else "Resources" beside the running assembly, else 002_Assets/Resources above it.
        public static string ResourcesPath
        {
            get
            {
                if (resourcesPath != null) return resourcesPath;
                string p = Path.Combine(AppContext.BaseDirectory, "Resources");
                if (Directory.Exists(p)) return resourcesPath = p;
                for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    if (Directory.Exists(p = Path.Combine(d.FullName, "002_Assets", "Resources"))) return resourcesPath = p;
                return null;
            }
            set { resourcesPath = value; Resources.cache.Clear(); }
        }

        public static void RegisterScene(int index, string name, Action build) { scenes[index] = (name, build); }

        // A template object outside the scene (like a Unity prefab): inactive, never updated, kept across scene loads.
        public static GameObject Prefab(string name) { return new GameObject(name) { prefab = true }; }

        // Loads a scene now: destroys what isn't kept, runs its builder, wakes the new objects, sends OnLevelWasLoaded.
        public static void LoadScene(int index)
        {
            if (!scenes.TryGetValue(index, out var scene)) { Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings."); return; }
            foreach (var g in Runtime.objects.ToArray())
                if (!g.destroyed && g.transform.m_Parent == null && !g.keep && !g.prefab) Runtime.DestroyNow(g);
            Application.level = index;
            Application.levelName = scene.name;
            Runtime.suspend++;
            try { scene.build(); }
            finally { Runtime.suspend--; }
            Runtime.WakeAll();
            Runtime.Each("OnLevelWasLoaded", index, 1);
        }

        // One frame: time, fixed steps (FixedUpdate, WaitForFixedUpdate, physics), Start, Update, coroutines,
        // LateUpdate, OnGUI, WaitForEndOfFrame, pending Destroy, input edges, then a pending scene load.
        public static void Step()
        {
            Time.frames++;
            Time.unscaledFrameDelta = FrameTime;
            Time.unscaledNow += FrameTime;
            Time.frameDelta = FrameTime * Time.timeScale;
            Time.now += Time.frameDelta;
            Runtime.StartPass();
            // Unlike Unity, there is no cap from Time.maximumDeltaTime here, so a long frame runs
            // every fixed step it covers.
            while (Time.fixedDeltaTime > 0f && Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-6)
            {
                Time.fixedNow += Time.fixedDeltaTime;
                Time.inFixed = true;
                try
                {
                    Runtime.Each(h => h.fixedUpdate);
                    // Coroutines waiting on WaitForFixedUpdate resume here, before the physics
                    // step. In Unity they resume after physics and its collision and trigger
                    // messages.
                    Runtime.Resume(2);
                    Physics.Simulate(Time.fixedDeltaTime);
                }
                finally { Time.inFixed = false; }
            }
            Runtime.StartPass();
            Runtime.Each(h => h.update);
            Runtime.Resume(1);
            Runtime.Each(h => h.lateUpdate);
            GUI.BeginFrame();
            Runtime.Each(h => h.onGUI);
            GUI.EndFrame();
            Runtime.Resume(3);
            Runtime.DestroyPass();
            Input.EndFrame();
            if (Application.loads.Count > 0 && (Application.loads[0].op == null || Time.frameCount > Application.loads[0].frame))
            {
                var (index, op, _) = Application.loads[0];
                Application.loads.RemoveAt(0);
                LoadScene(index);
                if (op != null) { op.isDone = true; op.progress = 1f; }
            }
            Runtime.Compact();
        }

        // Runs frames for that many seconds of frame time (stops when the game has quit).
        public static void Run(float seconds)
        {
            for (int i = 0, n = (int)Math.Ceiling(seconds / FrameTime - 1e-4); i < n && !Application.quit; i++) Step();
        }

        // Drops every object (kept and prefabs too) without callbacks, resets time, level, quit flag and input/physics state.
        public static void Reset()
        {
            foreach (var g in Runtime.objects)
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
            Runtime.objects.Clear();
            Runtime.behaviours.Clear();
            Runtime.coroutines.Clear();
            Runtime.destroyQueue.Clear();
            Runtime.suspend = 0;
            Resources.cache.Clear();
            Time.Reset();
            Application.level = 0;
            Application.levelName = "";
            Application.quit = false;
            Application.loads.Clear();
            PlayerPrefs.Drop();
            Input.Reset();
            Physics.Reset();
        }
    }
}
