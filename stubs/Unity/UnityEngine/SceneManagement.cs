// Stand-in for UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode). There are no
// scene files: any scene name loads as an empty scene, over a few frames for the async calls and
// at the end of the frame for LoadScene. The stand-in starts with one loaded, active scene named
// "InitGameScene"; objects marked DontDestroyOnLoad live in a separate "DontDestroyOnLoad" scene
// that sceneCount does not count. Unloading a scene destroys its objects.
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public enum LocalPhysicsMode
    {
        None,
        Physics2D,
        Physics3D
    }

    public enum UnloadSceneOptions
    {
        None,
        UnloadAllEmbeddedSceneObjects
    }

    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode;
        public LocalPhysicsMode localPhysicsMode;

        public LoadSceneParameters(LoadSceneMode mode)
        {
            this.loadSceneMode = mode;
            this.localPhysicsMode = LocalPhysicsMode.None;
        }
    }

    /// <summary>A handle to a scene; the default value is not valid.</summary>
    public struct Scene : IEquatable<Scene>
    {
        private readonly int handleValue;

        internal Scene(int handle)
        {
            this.handleValue = handle;
        }

        private SceneData Data => World.GetScene(this.handleValue);

        public int handle => this.handleValue;

        public string name => this.Data?.Name;

        public string path => this.Data == null ? string.Empty : "Assets/Scenes/" + this.Data.Name + ".unity";

        public int buildIndex => this.Data?.BuildIndex ?? -1;

        public bool isLoaded => this.Data != null && this.Data.IsLoaded && !this.Data.Gone;

        public bool isDirty => false;

        public bool isSubScene => false;

        public int rootCount => this.Data == null || this.Data.Gone ? 0 : this.Data.Roots.Count;

        /// <summary>True for a scene that is loaded or being loaded.</summary>
        public bool IsValid() => this.Data != null && !this.Data.Gone;

        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            this.GetRootGameObjects(list);
            return list.ToArray();
        }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            var data = this.Data;
            if (data == null || data.Gone)
            {
                return;
            }
            foreach (var root in data.Roots)
            {
                if (!root.IsDestroyed)
                {
                    rootGameObjects.Add(root);
                }
            }
        }

        public static bool operator ==(Scene lhs, Scene rhs) => lhs.handleValue == rhs.handleValue;

        public static bool operator !=(Scene lhs, Scene rhs) => lhs.handleValue != rhs.handleValue;

        public bool Equals(Scene other) => this.handleValue == other.handleValue;

        public override bool Equals(object other) => other is Scene scene && this.Equals(scene);

        public override int GetHashCode() => this.handleValue;

        public override string ToString() => this.name ?? "(invalid scene)";
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event UnityAction<Scene> sceneUnloaded;

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>Scenes loaded or being loaded (not the DontDestroyOnLoad scene).</summary>
        public static int sceneCount => World.Scenes.Count;

        public static int loadedSceneCount => World.Scenes.FindAll(s => s.IsLoaded).Count;

        public static int sceneCountInBuildSettings => Math.Max(1, World.Scenes.Count);

        public static Scene GetActiveScene() => new Scene(World.ActiveSceneData.Handle);

        /// <summary>Makes a loaded scene the one that new objects go to; false if it is not loaded.</summary>
        public static bool SetActiveScene(Scene scene) => World.SetActiveScene(World.GetScene(scene.handle));

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= World.Scenes.Count)
            {
                throw new ArgumentException("The index (" + index + ") is out of range of the loaded scenes.", nameof(index));
            }
            return new Scene(World.Scenes[index].Handle);
        }

        /// <summary>The first loaded or loading scene with that name (or path); invalid if none.</summary>
        public static Scene GetSceneByName(string name)
        {
            var found = World.Scenes.Find(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(new Scene(s.Handle).path, name, StringComparison.OrdinalIgnoreCase));
            return found == null ? default : new Scene(found.Handle);
        }

        public static Scene GetSceneByPath(string scenePath) => GetSceneByName(scenePath);

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            var found = World.Scenes.Find(s => s.BuildIndex == buildIndex);
            return found == null ? default : new Scene(found.Handle);
        }

        /// <summary>Loads at the end of the frame; Single unloads the other scenes (not DontDestroyOnLoad).</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => World.BeginLoad(sceneName, mode, true);

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadScene(NameOf(sceneBuildIndex), mode);

        public static Scene LoadScene(string sceneName, LoadSceneParameters parameters)
        {
            World.BeginLoad(sceneName, parameters.loadSceneMode, true);
            return new Scene(World.Scenes[World.Scenes.Count - 1].Handle);
        }

        /// <summary>Loads over a few frames: progress 0.3, 0.6, 0.9, then done (held at 0.9 while allowSceneActivation is false).</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => World.BeginLoad(sceneName, mode, false);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(NameOf(sceneBuildIndex), mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters) => World.BeginLoad(sceneName, parameters.loadSceneMode, false);

        /// <summary>Unloads over two frames; null for a scene that is not loaded or is the last loaded one.</summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName) =>
            World.BeginUnload(World.Scenes.Find(s => !s.Unloading && string.Equals(s.Name, sceneName, StringComparison.OrdinalIgnoreCase)));

        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options) => UnloadSceneAsync(sceneName);

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) =>
            World.BeginUnload(World.Scenes.Find(s => !s.Unloading && s.BuildIndex == sceneBuildIndex));

        public static AsyncOperation UnloadSceneAsync(Scene scene) => World.BeginUnload(World.GetScene(scene.handle));

        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) => UnloadSceneAsync(scene);

        public static Scene CreateScene(string sceneName) => new Scene(World.CreateScene(sceneName).Handle);

        /// <summary>Moves a root object to another loaded scene.</summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            var data = World.GetScene(scene.handle);
            if (go == null || data == null || data.Gone)
            {
                throw new ArgumentException("MoveGameObjectToScene needs a live GameObject and a valid scene.");
            }
            if (go.transform.parent != null)
            {
                throw new ArgumentException("Gameobject is not a root in a scene");
            }
            if (go.rootScene != null)
            {
                World.MoveRoot(go, data);
            }
        }

        private static string NameOf(int buildIndex) => World.BuildSceneName(buildIndex) ?? throw new ArgumentException("No scene with build index " + buildIndex);

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode) => Raise(() => sceneLoaded?.Invoke(scene, mode));

        internal static void RaiseSceneUnloaded(Scene scene) => Raise(() => sceneUnloaded?.Invoke(scene));

        internal static void RaiseActiveSceneChanged(Scene previous, Scene next) => Raise(() => activeSceneChanged?.Invoke(previous, next));

        private static void Raise(Action raise)
        {
            try
            {
                raise();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void ClearEvents()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
    }
}
