// Stand-in for UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode). There are no
// scene files: any scene name loads as an empty scene, over a few frames for the async calls and
// at the end of the frame for LoadScene. The stand-in starts with one loaded, active scene named
// "InitGameScene"; objects marked DontDestroyOnLoad live in a separate "DontDestroyOnLoad" scene
// that sceneCount does not count. Unloading a scene destroys its objects.
using System;
using StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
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

        public bool isLoaded => this.Data != null && this.Data.IsLoaded && !this.Data.Gone;

        /// <summary>True for a scene that is loaded or being loaded.</summary>
        public bool IsValid() => this.Data != null && !this.Data.Gone;

        public static bool operator ==(Scene lhs, Scene rhs) => lhs.handleValue == rhs.handleValue;

        public static bool operator !=(Scene lhs, Scene rhs) => lhs.handleValue != rhs.handleValue;

        public bool Equals(Scene other) => this.handleValue == other.handleValue;

        public override bool Equals(object other) => other is Scene scene && this.Equals(scene);

        public override int GetHashCode() => this.handleValue;

        public override string ToString() => this.name ?? "(invalid scene)";
    }

    public static class SceneManager
    {
        /// <summary>Scenes loaded or being loaded (not the DontDestroyOnLoad scene).</summary>
        public static int sceneCount => World.Scenes.Count;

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

        /// <summary>The first loaded or loading scene with that name; invalid if none.</summary>
        public static Scene GetSceneByName(string name)
        {
            var found = World.Scenes.Find(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
            return found == null ? default : new Scene(found.Handle);
        }

        /// <summary>Loads at the end of the frame; Single unloads the other scenes (not DontDestroyOnLoad).</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => World.BeginLoad(sceneName, mode, true);

        /// <summary>Loads over a few frames: progress 0.3, 0.6, 0.9, then done (held at 0.9 while allowSceneActivation is false).</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => World.BeginLoad(sceneName, mode, false);

        /// <summary>Unloads over two frames; null for a scene that is not loaded or is the last loaded one.</summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName) =>
            World.BeginUnload(World.Scenes.Find(s => !s.Unloading && string.Equals(s.Name, sceneName, StringComparison.OrdinalIgnoreCase)));
    }
}
