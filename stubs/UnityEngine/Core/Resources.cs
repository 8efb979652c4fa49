// Stand-in for Unity's Resources and TextAsset: files read from the game's Resources folder (Host.ResourcesPath).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
    }

    public static class Resources
    {
        static readonly string[] texts = { ".txt", ".xml", ".bytes", ".json", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        static readonly string[] images = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif", ".tif", ".tiff", ".exr" };
        internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        // A TextAsset holds the file; a Texture2D is blank; other types are a new blank instance when they can be made.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (cache.TryGetValue((path, systemTypeInstance), out var o) && o != null) return o;
            string root = Host.ResourcesPath, full = root == null ? null : Path.Combine(root, path), dir = Path.GetDirectoryName(full ?? "");
            if (root == null || !Directory.Exists(dir)) return null;
            var ext = systemTypeInstance == typeof(TextAsset) ? texts : systemTypeInstance == typeof(Texture2D) ? images : null;
            string file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full)
                && !f.EndsWith(".meta") && (ext == null || ext.Contains(Path.GetExtension(f).ToLowerInvariant())));
            if (file == null) return null;
            try
            {
                // The texture is 2 by 2 whatever the file holds; Unity's Resources.Load gives the
                // image's own pixels and size.
                o = systemTypeInstance == typeof(Texture2D) ? new Texture2D(2, 2)
                    : systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(File.ReadAllBytes(file))
                    : (Object)Activator.CreateInstance(systemTypeInstance, true);
            }
            catch (MissingMethodException) { return null; }
            o.name = Path.GetFileName(full);
            return cache[(path, systemTypeInstance)] = o;
        }

        // Includes inactive objects and prefabs.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.All(typeof(T), true).OfType<T>().ToArray(); }
    }
}
