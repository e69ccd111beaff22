// Part of the Unity stand-in, with no Unity counterpart: the scene/object model behind
// GameObject, MonoBehaviour and SceneManager. It keeps the scenes and their root objects, sends
// the lifecycle messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), runs
// coroutines, advances scene loads, and resets everything for tests.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
    /// <summary>One scene: its name, state and root objects in order.</summary>
    internal sealed class SceneData
    {
        public int Handle;
        public string Name;
        public bool IsLoaded;
        public bool Unloading;
        public bool Gone;
        public readonly List<GameObject> Roots = new List<GameObject>();
    }

    public static class World
    {
        /// <summary>The scene the stand-in starts with, loaded and active.</summary>
        public const string InitialSceneName = "InitGameScene";

        public const string DontDestroyOnLoadSceneName = "DontDestroyOnLoad";

        private const int WaitNextFrame = 1;
        private const int WaitSeconds = 2;
        private const int WaitEndOfFrame = 3;
        private const int WaitCoroutine = 4;
        private const int WaitAsyncOperation = 5;
        private const float TimeEpsilon = 1E-05f;

        private sealed class SceneOperation
        {
            public AsyncOperation Operation;
            public SceneData Scene;
            public LoadSceneMode Mode;
            public bool Unload;
            public bool Sync;
            public int Frames;
        }

        private static readonly Dictionary<int, SceneData> handles = new Dictionary<int, SceneData>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<SceneOperation> sceneOperations = new List<SceneOperation>();
        private static int nextHandle;
        private static bool installed;

        /// <summary>Loaded and loading scenes in load order, without the DontDestroyOnLoad scene.</summary>
        internal static readonly List<SceneData> Scenes = new List<SceneData>();

        internal static SceneData DontDestroyScene;

        internal static SceneData ActiveSceneData;

        static World()
        {
            CreateInitialScenes();
            Install();
        }

        /// <summary>Hooks the object model into the player loop (done once, when the stand-in loads).</summary>
        public static void Install()
        {
            if (installed)
            {
                return;
            }
            installed = true;
            EngineLoop.OnUpdate += RunUpdate;
            EngineLoop.OnCoroutines += RunCoroutines;
            EngineLoop.OnLateUpdate += RunLateUpdate;
            EngineLoop.OnEndOfFrame += RunEndOfFrame;
            EngineLoop.ObjectFinder = type => FindObjects(type, false);
        }

        /// <summary>Same as EngineLoop.Reset: destroys every object and restores the single InitGameScene.</summary>
        public static void Reset() => EngineLoop.Reset();

        private static void CreateInitialScenes()
        {
            var initial = NewScene(InitialSceneName);
            initial.IsLoaded = true;
            Scenes.Add(initial);
            ActiveSceneData = initial;
            DontDestroyScene = NewScene(DontDestroyOnLoadSceneName);
            DontDestroyScene.IsLoaded = true;
        }

        private static SceneData NewScene(string name)
        {
            var scene = new SceneData { Handle = ++nextHandle, Name = name };
            handles[scene.Handle] = scene;
            return scene;
        }

        // ---- Objects and scenes -----------------------------------------------------------------

        /// <summary>True when the object is alive, active in its hierarchy and in a scene (not a template).</summary>
        internal static bool IsRunning(GameObject go) =>
            !ReferenceEquals(go, null) && !go.IsDestroyed && go.OwnerScene != null && go.activeInHierarchy;

        internal static void AddRoot(GameObject go, SceneData scene)
        {
            go.rootScene = scene;
            scene?.Roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            go.rootScene?.Roots.Remove(go);
            go.rootScene = null;
        }

        internal static SceneData GetScene(int handle) => handle != 0 && handles.TryGetValue(handle, out var scene) ? scene : null;

        internal static void DontDestroyOnLoad(UnityEngine.Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (ReferenceEquals(go, null))
            {
                EngineLoop.MarkDontDestroyOnLoad(target);
                return;
            }
            if (go.IsDestroyed || go.rootScene == null || go.rootScene == DontDestroyScene)
            {
                if (go.transform != null && go.transform.parent != null)
                {
                    Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                }
                return;
            }
            MoveRoot(go, DontDestroyScene);
        }

        internal static bool IsDontDestroyOnLoad(UnityEngine.Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            return !ReferenceEquals(go, null) && !go.IsDestroyed && go.OwnerScene == DontDestroyScene;
        }

        internal static void MoveRoot(GameObject go, SceneData scene)
        {
            RemoveRoot(go);
            AddRoot(go, scene);
        }

        /// <summary>Every live GameObject in the scenes (DontDestroyOnLoad included), depth-first in sibling order.</summary>
        internal static IEnumerable<GameObject> AllGameObjects(bool includeInactive)
        {
            var scenes = new List<SceneData>(Scenes) { DontDestroyScene };
            foreach (var scene in scenes)
            {
                foreach (var root in scene.Roots.ToArray())
                {
                    foreach (var go in Walk(root, includeInactive))
                    {
                        yield return go;
                    }
                }
            }
        }

        private static IEnumerable<GameObject> Walk(GameObject go, bool includeInactive)
        {
            if (go.IsDestroyed || (!includeInactive && !go.activeSelfValue))
            {
                yield break;
            }
            yield return go;
            foreach (var child in go.transform.children.ToArray())
            {
                foreach (var inner in Walk(child.owner, includeInactive))
                {
                    yield return inner;
                }
            }
        }

        /// <summary>Live scene objects of the type: GameObjects and components (on active objects unless asked).</summary>
        public static IEnumerable<UnityEngine.Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var go in AllGameObjects(includeInactive))
            {
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (var c in go.components.ToArray())
                {
                    if (!c.IsDestroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        // ---- Lifecycle --------------------------------------------------------------------------

        /// <summary>Sends OnEnable/OnDisable (and Awake) after something changed whether the object runs.</summary>
        internal static void RunningChanged(GameObject go, bool wasRunning)
        {
            var now = IsRunning(go);
            if (wasRunning && !now)
            {
                Deactivate(go);
            }
            else if (!wasRunning && now)
            {
                Activate(go);
            }
        }

        /// <summary>Awake then OnEnable on each component, object by object down the active hierarchy.</summary>
        internal static void Activate(GameObject go)
        {
            if (!IsRunning(go))
            {
                return;
            }
            foreach (var c in go.components.ToArray())
            {
                if (c.IsDestroyed || !ReferenceEquals(c.owner, go))
                {
                    continue;
                }
                SendAwakeAndEnable(c);
                if (!IsRunning(go))
                {
                    return;
                }
            }
            var transform = go.transform;
            foreach (var child in transform.children.ToArray())
            {
                if (ReferenceEquals(child.parentTransform, transform))
                {
                    Activate(child.owner);
                }
            }
        }

        internal static void SendAwakeAndEnable(Component c)
        {
            if (!c.ReceivesMessages)
            {
                return;
            }
            if (!c.awakeCalled)
            {
                c.awakeCalled = true;
                Messages.Send(c, "Awake");
                if (c.IsDestroyed || !IsRunning(c.owner))
                {
                    return;
                }
            }
            if (c.WantsEnable && !c.enableCalled)
            {
                c.enableCalled = true;
                c.OnEnableInternal();
                Messages.Send(c, "OnEnable");
            }
        }

        private static void SendDisable(Component c)
        {
            if (c.enableCalled)
            {
                c.enableCalled = false;
                c.OnDisableInternal();
                Messages.Send(c, "OnDisable");
            }
        }

        /// <summary>OnDisable on every enabled component down the hierarchy; coroutines stop.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (var t in go.transform.SelfAndDescendants())
            {
                foreach (var c in t.owner.components.ToArray())
                {
                    SendDisable(c);
                    c.OnDeactivatedInternal();
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!IsRunning(behaviour.owner) || !behaviour.awakeCalled)
            {
                return;
            }
            if (behaviour.enabledValue)
            {
                SendAwakeAndEnable(behaviour);
            }
            else
            {
                SendDisable(behaviour);
            }
        }

        /// <summary>OnDisable (if active), then OnDestroy on every component that got Awake, children too; then gone.</summary>
        internal static void DestroyGameObject(GameObject go)
        {
            if (go.IsDestroyed)
            {
                return;
            }
            if (IsRunning(go))
            {
                Deactivate(go);
            }
            foreach (var t in go.transform.SelfAndDescendants())
            {
                foreach (var c in t.owner.components.ToArray())
                {
                    if (c.awakeCalled && !c.IsDestroyed && c.ReceivesMessages)
                    {
                        c.awakeCalled = false;
                        Messages.Send(c, "OnDestroy");
                    }
                }
            }
            if (go.IsDestroyed)
            {
                return;
            }
            go.transform.Detach();
            foreach (var t in go.transform.SelfAndDescendants())
            {
                foreach (var c in t.owner.components.ToArray())
                {
                    Forget(c);
                    c.MarkDestroyed();
                }
                t.owner.MarkDestroyed();
            }
        }

        internal static void DestroyComponent(Component c)
        {
            SendDisable(c);
            c.OnDeactivatedInternal();
            if (c.awakeCalled && c.ReceivesMessages)
            {
                c.awakeCalled = false;
                Messages.Send(c, "OnDestroy");
            }
            c.owner?.components.Remove(c);
            Forget(c);
            c.MarkDestroyed();
        }

        private static void Forget(Component c)
        {
            if (c is MonoBehaviour behaviour)
            {
                UnregisterBehaviour(behaviour);
                StopCoroutines(behaviour, null);
            }
        }

        // ---- Start, Update, LateUpdate ----------------------------------------------------------

        internal static void RegisterBehaviour(MonoBehaviour behaviour)
        {
            if (behaviours.Contains(behaviour))
            {
                return;
            }
            behaviours.Add(behaviour);
        }

        internal static void UnregisterBehaviour(MonoBehaviour behaviour) => behaviours.Remove(behaviour);

        private static void RunUpdate()
        {
            AdvanceSceneOperations();
            RunStarts();
            foreach (var behaviour in behaviours.ToArray())
            {
                if (behaviour.started && behaviour.enableCalled && !behaviour.IsDestroyed)
                {
                    var update = Messages.Find(behaviour.GetType(), "Update");
                    if (update != null)
                    {
                        Messages.Call(behaviour, update, null);
                    }
                }
            }
        }

        /// <summary>Start, once, on every enabled behaviour that has not had it, before its first Update.</summary>
        private static void RunStarts()
        {
            for (var pass = 0; pass < 8; pass++)
            {
                var pending = behaviours.FindAll(b => !b.started);
                if (pending.Count == 0)
                {
                    return;
                }
                foreach (var behaviour in pending)
                {
                    if (behaviour.started || !behaviour.enableCalled || behaviour.IsDestroyed)
                    {
                        continue;
                    }
                    behaviour.started = true;
                    var result = Messages.Send(behaviour, "Start");
                    if (result is IEnumerator routine && IsRunning(behaviour.owner))
                    {
                        StartCoroutine(behaviour, routine);
                    }
                }
            }
        }

        private static void RunLateUpdate()
        {
            foreach (var behaviour in behaviours.ToArray())
            {
                if (behaviour.started && behaviour.enableCalled && !behaviour.IsDestroyed)
                {
                    var lateUpdate = Messages.Find(behaviour.GetType(), "LateUpdate");
                    if (lateUpdate != null)
                    {
                        Messages.Call(behaviour, lateUpdate, null);
                    }
                }
            }
        }

        // ---- Coroutines -------------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var coroutine in coroutines)
            {
                if (ReferenceEquals(coroutine.owner, owner) && !coroutine.finished && (match == null || match(coroutine)))
                {
                    coroutine.Stop();
                }
            }
        }

        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        private static void Step(Coroutine coroutine)
        {
            for (var guard = 0; guard < 10000; guard++)
            {
                if (coroutine.finished)
                {
                    return;
                }
                if (coroutine.stack.Count == 0 || coroutine.owner.IsDestroyed)
                {
                    coroutine.Stop();
                    return;
                }
                var top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    coroutine.Stop();
                    return;
                }
                if (coroutine.finished)
                {
                    return;
                }
                if (!moved)
                {
                    coroutine.stack.Pop();
                    continue;
                }
                coroutine.waitOn = null;
                coroutine.waitFrame = Time.frameCount;
                switch (top.Current)
                {
                    case null:
                        coroutine.waitKind = WaitNextFrame;
                        return;
                    case WaitForSeconds wait:
                        coroutine.waitKind = WaitSeconds;
                        coroutine.waitUntilTime = Time.time + wait.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        coroutine.waitKind = WaitEndOfFrame;
                        return;
                    case Coroutine other:
                        if (other.finished)
                        {
                            continue;
                        }
                        coroutine.waitKind = WaitCoroutine;
                        coroutine.waitOn = other;
                        return;
                    case AsyncOperation operation:
                        if (operation.isDone)
                        {
                            continue;
                        }
                        coroutine.waitKind = WaitAsyncOperation;
                        coroutine.waitOn = operation;
                        return;
                    case IEnumerator nested:
                        // Nested routines and CustomYieldInstructions run inside this coroutine.
                        coroutine.stack.Push(nested);
                        continue;
                    default:
                        coroutine.waitKind = WaitNextFrame;
                        return;
                }
            }
            Debug.LogError("Coroutine on " + coroutine.owner.name + " did not yield after 10000 steps; stopped.");
            coroutine.Stop();
        }

        private static bool IsReady(Coroutine coroutine)
        {
            switch (coroutine.waitKind)
            {
                case WaitNextFrame:
                    return Time.frameCount > coroutine.waitFrame;
                case WaitSeconds:
                    return Time.frameCount > coroutine.waitFrame && Time.time >= coroutine.waitUntilTime - TimeEpsilon;
                case WaitCoroutine:
                    return ((Coroutine)coroutine.waitOn).finished;
                case WaitAsyncOperation:
                    return ((AsyncOperation)coroutine.waitOn).isDone;
                default:
                    return false;
            }
        }

        private static void RunCoroutines()
        {
            foreach (var coroutine in coroutines.ToArray())
            {
                if (!coroutine.finished && IsReady(coroutine))
                {
                    Step(coroutine);
                }
            }
            coroutines.RemoveAll(c => c.finished);
        }

        private static void RunEndOfFrame()
        {
            foreach (var operation in sceneOperations.ToArray())
            {
                if (operation.Sync)
                {
                    FinishLoad(operation);
                }
            }
            foreach (var coroutine in coroutines.ToArray())
            {
                if (!coroutine.finished && coroutine.waitKind == WaitEndOfFrame)
                {
                    Step(coroutine);
                }
            }
            coroutines.RemoveAll(c => c.finished);
        }

        // ---- Scene loading ----------------------------------------------------------------------

        /// <summary>Starts loading an empty scene of that name; a synchronous load ends at the end of the frame.</summary>
        internal static AsyncOperation BeginLoad(string name, LoadSceneMode mode, bool sync)
        {
            // The scene made here is always empty, while Unity builds the scene's saved objects.
            // Any name is accepted, while Unity logs an error and returns null for a scene that is
            // not in the build.
            var scene = NewScene(name);
            Scenes.Add(scene);
            var operation = new AsyncOperation();
            sceneOperations.Add(new SceneOperation { Operation = operation, Scene = scene, Mode = mode, Sync = sync });
            return operation;
        }

        /// <summary>Starts unloading the scene; null when it is not loaded or is the last loaded one.</summary>
        internal static AsyncOperation BeginUnload(SceneData scene)
        {
            if (scene == null || scene.Gone || scene.Unloading || scene == DontDestroyScene)
            {
                Debug.LogWarning("Scene to unload is invalid");
                return null;
            }
            var others = Scenes.FindAll(s => s != scene && s.IsLoaded && !s.Unloading && !s.Gone).Count;
            if (others == 0)
            {
                Debug.LogWarning("Unloading the last loaded scene (" + scene.Name + ") is not supported");
                return null;
            }
            scene.Unloading = true;
            var operation = new AsyncOperation();
            sceneOperations.Add(new SceneOperation { Operation = operation, Scene = scene, Unload = true });
            return operation;
        }

        private static void AdvanceSceneOperations()
        {
            foreach (var operation in sceneOperations.ToArray())
            {
                if (operation.Sync)
                {
                    continue;
                }
                operation.Frames++;
                if (operation.Unload)
                {
                    // Unload timing is fixed here: 0.5 after the first Update, then 0.9 and
                    // finished in the second, while in Unity progress and timing follow the real
                    // work.
                    operation.Operation.progress = operation.Frames >= 2 ? 0.9f : 0.5f;
                    if (operation.Frames >= 2)
                    {
                        sceneOperations.Remove(operation);
                        UnloadNow(operation.Scene);
                        operation.Operation.Finish();
                    }
                }
                else if (operation.Frames <= 3)
                {
                    // Load progress is fixed by frame count: 0.3, 0.6 and 0.9 in the first three
                    // Updates, finishing from the fourth once allowSceneActivation is true. For
                    // example, a load begun in frame 10 is done in frame 14's Update at the
                    // earliest, while Unity's timing depends on the scene's size.
                    operation.Operation.progress = operation.Frames == 1 ? 0.3f : operation.Frames == 2 ? 0.6f : 0.9f;
                }
                else if (operation.Operation.allowSceneActivation)
                {
                    FinishLoad(operation);
                }
            }
        }

        private static void FinishLoad(SceneOperation operation)
        {
            sceneOperations.Remove(operation);
            var scene = operation.Scene;
            if (scene.Gone)
            {
                operation.Operation.Finish();
                return;
            }
            scene.IsLoaded = true;
            if (operation.Mode == LoadSceneMode.Single)
            {
                var previous = ActiveSceneData;
                ActiveSceneData = scene;
                foreach (var other in Scenes.ToArray())
                {
                    if (other != scene)
                    {
                        UnloadNow(other);
                    }
                }
            }
            operation.Operation.Finish();
        }

        /// <summary>Destroys the scene's objects (with OnDisable/OnDestroy) and removes the scene.</summary>
        internal static void UnloadNow(SceneData scene)
        {
            if (scene.Gone)
            {
                return;
            }
            scene.Unloading = true;
            SceneData newActive = null;
            if (ActiveSceneData == scene)
            {
                newActive = Scenes.Find(s => s != scene && s.IsLoaded && !s.Unloading) ?? Scenes.Find(s => s != scene);
                if (newActive != null)
                {
                    ActiveSceneData = newActive;
                }
            }
            for (var pass = 0; pass < 4 && scene.Roots.Count > 0; pass++)
            {
                foreach (var root in scene.Roots.ToArray())
                {
                    DestroyGameObject(root);
                }
            }
            scene.Roots.Clear();
            scene.IsLoaded = false;
            scene.Gone = true;
            Scenes.Remove(scene);
            foreach (var operation in sceneOperations.ToArray())
            {
                if (operation.Scene == scene)
                {
                    sceneOperations.Remove(operation);
                    operation.Operation.Finish();
                }
            }
        }

        internal static bool SetActiveScene(SceneData scene)
        {
            if (scene == null || scene.Gone || !scene.IsLoaded || scene == DontDestroyScene)
            {
                return false;
            }
            if (scene == ActiveSceneData)
            {
                return true;
            }
            ActiveSceneData = scene;
            return true;
        }


        // ---- Reset ------------------------------------------------------------------------------

        /// <summary>Destroys every object of every scene now, and stops all coroutines, invokes and loads.</summary>
        internal static void DestroyEverything()
        {
            for (var pass = 0; pass < 4; pass++)
            {
                var roots = new List<GameObject>();
                foreach (var scene in Scenes)
                {
                    roots.AddRange(scene.Roots);
                }
                roots.AddRange(DontDestroyScene.Roots);
                if (roots.Count == 0)
                {
                    break;
                }
                foreach (var root in roots)
                {
                    try
                    {
                        DestroyGameObject(root);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
            foreach (var coroutine in coroutines)
            {
                coroutine.Stop();
            }
            coroutines.Clear();
            behaviours.Clear();
            sceneOperations.Clear();
        }

        /// <summary>Back to the start: one loaded, active InitGameScene and no scene event handlers.</summary>
        internal static void RestoreInitialScenes()
        {
            foreach (var scene in Scenes)
            {
                scene.Gone = true;
                scene.IsLoaded = false;
            }
            DontDestroyScene.Gone = true;
            Scenes.Clear();
            handles.Clear();
            behaviours.Clear();
            coroutines.Clear();
            sceneOperations.Clear();
            CreateInitialScenes();
        }
    }
}
