using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Soomla.Store;
using UnityEngine;

namespace Game.Tests
{
    // Each test starts from an empty engine, as the example does before building a scene: no objects, no event
    // handlers left by an earlier test (static events outlive the objects dropped without OnDestroy), nothing bought,
    // a fresh profile and an 800x480 screen.
    public abstract class SceneTest : IDisposable
    {
        protected SceneTest()
        {
            Host.Reset();
            ((IDictionary)typeof(EventManager).GetField("handlers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            foreach (var e in new[] { "Deserialized", "LevelLoading" })
                typeof(LevelSerializer).GetField(e, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // An empty delegate drops earlier tests' handlers and keeps the event callable without
            // a null check.
            StoreEvents.OnItemPurchased = delegate { };
            ((IDictionary)typeof(StoreInventory).GetField("balances", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            // A new folder per test, so no profile or save from an earlier test can be read.
            Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "GameTests", Guid.NewGuid().ToString("N"));
            // This must come after the path is set, so the profile loads from the empty folder.
            Profile.Load();
            // 800x480 pixels at 160 dpi.
            Host.SetScreen(800, 480, 160);
        }

        // A level's managers and its main camera with the SpringCamera, as the example's levels have them.
        internal static Camera LevelManagers()
        {
            var managers = new GameObject("Managers");
            managers.AddComponent<GameManager>();
            managers.AddComponent<MusicManager>();
            managers.AddComponent<LevelPackEpisode1>().Thumbnails = new Material[8];
            managers.AddComponent<Gestures>();
            managers.AddComponent<GameConfig>();
            managers.AddComponent<CurrentLevelState>();
            managers.AddComponent<NewPathFinder>();
            var view = new GameObject("Main Camera") { tag = "MainCamera" };
            view.transform.position = new Vector3(0f, 2f, -10f);
            var camera = view.AddComponent<Camera>();
            view.AddComponent<SpringCamera>();
            return camera;
        }

        // A child of parent (a GameObject or a component's object) at localPosition, with a T on it.
        internal static T Child<T>(object parent, string name, Vector3 localPosition = default(Vector3)) where T : Component
        {
            var g = new GameObject(name);
            // Any parent other than a GameObject or Component throws InvalidCastException.
            g.transform.SetParent(parent is GameObject p ? p.transform : ((Component)parent).transform);
            g.transform.localPosition = localPosition;
            // GetComponent comes first because some T, such as Transform, already exist on every
            // GameObject.
            return g.GetComponent<T>() ?? g.AddComponent<T>();
        }

        // A box collider on `on` (a GameObject or a component's object).
        internal static BoxCollider Box(object on, Vector3 center, Vector3 size, bool trigger)
        {
            var box = (on is GameObject g ? g : ((Component)on).gameObject).AddComponent<BoxCollider>();
            box.center = center;
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        // A value the scene gives a script's private [SerializeField] field.
        internal static void Set(object script, string field, object value)
        {
            // DeclaredOnly hides inherited private fields, so each base type is searched in turn.
            // If none has the field, MissingFieldException is thrown.
            for (var t = script.GetType(); t != null; t = t.BaseType)
                if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
                {
                    f.SetValue(script, value);
                    return;
                }
            throw new MissingFieldException(script.GetType().Name, field);
        }

        public void Dispose()
        {
            // Resets again so this test's objects and state don't reach the next one.
            Host.Reset();
        }
    }
}
