// Stand-in for UnityEngine.Resources: assets are files under the program's output folder
// Resources/ (see README.md for the format). A `.json` file holds one asset (a ScriptableObject
// or a prefab), a `.png` loads as a blank Sprite and a `.wav` as a blank AudioClip, each named
// after its file. A loaded asset is kept, so loading it again gives the same object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.Ordinal);

        /// <summary>The folder that Resources paths are relative to.</summary>
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Reads a `.json` asset file; the prefab reader of the stand-in replaces it to handle GameObjects.</summary>
        public static Func<string, string, Object> JsonAssetReader { get; set; } = (file, name) => StandIn.AssetReader.ReadScriptableObject(file, name);

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
            {
                return null;
            }
            foreach (var file in FilesFor(path))
            {
                var asset = LoadFile(file);
                if (asset != null && systemTypeInstance.IsInstanceOfType(asset))
                {
                    return asset;
                }
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

        /// <summary>Every asset of the type in the folder and its subfolders, in path order.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var dir = Path.Combine(Root, path ?? string.Empty);
            var result = new List<Object>();
            if (!Directory.Exists(dir))
            {
                foreach (var file in FilesFor(path ?? string.Empty))
                {
                    var single = LoadFile(file);
                    if (single != null && systemTypeInstance.IsInstanceOfType(single))
                    {
                        result.Add(single);
                    }
                }
                return result.ToArray();
            }
            var files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal);
            foreach (var file in files)
            {
                var asset = LoadFile(file);
                if (asset != null && systemTypeInstance.IsInstanceOfType(asset))
                {
                    result.Add(asset);
                }
            }
            return result.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets() => AsyncOperation.Completed();

        private static IEnumerable<string> FilesFor(string path)
        {
            var basePath = Path.Combine(Root, path);
            foreach (var extension in new[] { ".json", ".png", ".jpg", ".wav", ".mp3", ".ogg" })
            {
                if (File.Exists(basePath + extension))
                {
                    yield return basePath + extension;
                }
            }
        }

        private static Object LoadFile(string file)
        {
            var full = Path.GetFullPath(file);
            lock (cache)
            {
                if (cache.TryGetValue(full, out var cached) && cached != null)
                {
                    return cached;
                }
            }
            var name = Path.GetFileNameWithoutExtension(full);
            Object asset;
            switch (Path.GetExtension(full).ToLowerInvariant())
            {
                case ".json":
                    asset = JsonAssetReader(full, name);
                    break;
                case ".png":
                case ".jpg":
                    asset = new Sprite();
                    break;
                case ".wav":
                case ".mp3":
                case ".ogg":
                    asset = new AudioClip();
                    break;
                default:
                    return null;
            }
            if (asset == null)
            {
                return null;
            }
            asset.name = name;
            lock (cache)
            {
                cache[full] = asset;
            }
            return asset;
        }
    }

    /// <summary>Stand-in for an engine async operation: progress and completion, advanced by the player loop.</summary>
    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        public event Action<AsyncOperation> completed;

        internal void Finish()
        {
            this.progress = 1f;
            this.isDone = true;
            this.completed?.Invoke(this);
        }

        internal static AsyncOperation Completed()
        {
            var operation = new AsyncOperation();
            operation.Finish();
            return operation;
        }
    }
}
