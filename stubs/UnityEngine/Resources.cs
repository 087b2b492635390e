// Stand-in for the Unity engine (UnityEngine.Resources, ResourceRequest): loads from the Resources/ folder
// in GAME_DATA_DIR. GameObjects come from prefab placeholder files (X.prefab.json), TextAssets from text
// files, art (Sprite, Texture2D, AudioClip, Font, Material) is a blank object named after the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The load runs at once inside the call, so asset is already set when the request is returned;
    /// in Unity the load runs in the background and asset is meant to be read once the request is
    /// done.
    /// </summary>
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".plist" };
        static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(Type, string), Object> _art = new Dictionary<(Type, string), Object>();

        internal static string Root { get { return Path.Combine(Application.DataDir, "Resources"); } }

        public static Object Load(string path)
        {
            string file = Path.Combine(Root, path + ".prefab.json");
            if (File.Exists(file)) return LoadPrefab(path);
            return LoadText(path);
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            if (type == typeof(GameObject)) return LoadPrefab(path);
            if (type == typeof(TextAsset)) return LoadText(path);
            if (type == typeof(Object)) return Load(path);
            if (typeof(Component).IsAssignableFrom(type)) return LoadPrefab(path)?.GetComponent(type);
            // One blank asset per path, as Unity gives the same asset for every load.
            if (_art.TryGetValue((type, path), out var art)) return art;
            // Art is made from the requested type alone and no file is checked, so any path gives
            // an asset here; Unity returns null for a path that holds no asset.
            art = Blank(type, Path.GetFileName(path.TrimEnd('/')));
            if (art != null) _art[(type, path)] = art;
            return art;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            return new ResourceRequest { asset = Load(path, type) };
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return LoadAll(path, typeof(T)).Cast<T>().ToArray();
        }

        // Every asset in that folder (and below) that loads as the type; extensions are ignored.
        public static Object[] LoadAll(string path, Type type)
        {
            string dir = Path.Combine(Root, path.TrimEnd('/'));
            var result = new List<Object>();
            if (!Directory.Exists(dir)) return result.ToArray();
            var seen = new HashSet<string>();
            foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (file.EndsWith(".meta")) continue;
                string rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
                string assetPath = rel.EndsWith(".prefab.json") ? rel.Substring(0, rel.Length - ".prefab.json".Length)
                    : rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                if (!seen.Add(assetPath)) continue;
                Object asset;
                if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                    asset = rel.EndsWith(".prefab.json") ? Load(assetPath, type) : null;
                else if (type == typeof(TextAsset))
                    asset = TextExtensions.Contains(Path.GetExtension(rel)) ? LoadText(assetPath) : null;
                else if (type == typeof(Object))
                    asset = Load(assetPath);
                else
                    asset = Load(assetPath, type);
                if (asset != null) result.Add(asset);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Nothing is unloaded here; Unity frees the assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        internal static void ClearCache() { _prefabs.Clear(); _art.Clear(); }

        static GameObject LoadPrefab(string path)
        {
            if (_prefabs.TryGetValue(path, out var cached) && cached) return cached;
            string file = Path.Combine(Root, path + ".prefab.json");
            if (!File.Exists(file))
            {
                Debug.LogError("Resources.Load: no prefab at " + file);
                return null;
            }
            var go = Prefabs.Build(file, Path.GetFileName(path));
            if (go != null) _prefabs[path] = go;
            return go;
        }

        static TextAsset LoadText(string path)
        {
            foreach (var ext in TextExtensions)
            {
                string file = Path.Combine(Root, path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        static Object Blank(Type type, string name)
        {
            Object o;
            if (type == typeof(Sprite)) o = Sprite.Blank(name);
            else if (type == typeof(Texture2D) || type == typeof(Texture)) o = new Texture2D(2, 2);
            else if (type == typeof(AudioClip)) o = new AudioClip();
            else if (type == typeof(Font)) o = new Font();
            else if (type == typeof(Material)) o = new Material();
            else return null;
            o.name = name;
            return o;
        }
    }
}
