using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Game.Tests
{
    // Each test starts from an empty engine, as the example does before building a scene: no objects, no event
    // handlers left by an earlier test, a fresh profile folder and an 800x480 screen.
    public abstract class SceneTest : IDisposable
    {
        protected SceneTest()
        {
            Host.Reset();
            ((IDictionary)typeof(EventManager).GetField("handlers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "GameTests", Guid.NewGuid().ToString("N"));
            Host.SetScreen(800, 480, 160);
        }

        public void Dispose()
        {
            Host.Reset();
        }
    }
}
