// Stand-in for Unity's Resources, ScriptableObject and TextAsset: assets are files under <output>/Resources (settings as JSON, text,
// blank placeholders for art and sound) plus the prefabs the host registers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)SerializationRules.CreateInstance(type);
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".md" };
        static readonly Dictionary<string, Object> _prefabs = new Dictionary<string, Object>();
        static readonly Dictionary<(string, Type), Object> _loaded = new Dictionary<(string, Type), Object>();

        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Host-facing: a prefab that Resources.Load finds under this path.</summary>
        public static void RegisterPrefab(string path, Object prefab) => _prefabs[path] = prefab;

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        /// <summary>
        /// A GameObject or Component that was not registered with RegisterPrefab gives null in this
        /// stub, unlike Unity, which loads the prefab asset stored under Resources.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (_prefabs.TryGetValue(path, out var prefab))
            {
                if (type.IsInstanceOfType(prefab)) return prefab;
                var go = prefab as GameObject ?? (prefab as Component)?.gameObject;
                return go?.GetComponent(type);
            }
            if (_loaded.TryGetValue((path, type), out var cached)) return cached;

            var file = FindFile(path, type == typeof(TextAsset) || typeof(ScriptableObject).IsAssignableFrom(type) ? TextExtensions : null);
            if (file == null) return null;
            Object asset;
            if (type == typeof(TextAsset))
                asset = new TextAsset(File.ReadAllText(file));
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                asset = ScriptableObject.CreateInstance(type);
                // Settings are read as JSON text into a fresh instance, where Unity would load a
                // serialized asset file.
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
            }
            else if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
                return null;
            else
                asset = (Object)SerializationRules.CreateInstance(type);
            asset._name = Path.GetFileNameWithoutExtension(file);
            asset._resourcePath = path;
            return _loaded[(path, type)] = asset;
        }

        static string FindFile(string path, string[] extensions)
        {
            var full = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var stem = Path.GetFileName(full);
            return Directory.GetFiles(dir)
                .Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase) && !f.EndsWith(".meta"))
                .FirstOrDefault(f => extensions == null || extensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
        }

        /// <summary>
        /// Frees nothing and is finished at once, whereas Unity unloads unreferenced assets over
        /// later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1f };

        internal static void Reset()
        {
            _prefabs.Clear();
            _loaded.Clear();
        }
    }
}
