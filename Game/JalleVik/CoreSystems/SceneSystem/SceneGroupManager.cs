/*
 * Loads and unloads Unity scenes additively in named groups and tracks the group loaded most
 * recently. Init reads the group assets through SceneGroupRawdatas, fills a dictionary of
 * SceneGroupData keyed by group name, then sets IsInitialized and raises OnInitialized. An async
 * load first unloads open scenes and starts one LoadSceneAsync for each scene not already open (or
 * for every scene with reloadDupScenes). It then polls an AsyncOperationGroup for progress,
 * activates the group's ActiveScene-typed scene and raises OnGroupSceneLoaded. An unload gathers
 * scene names and starts UnloadSceneAsync for each, polls until they finish, then unloads unused
 * assets and runs the garbage collector. currentSceneGroup is the shared state that the unload
 * paths read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using JalleVik.Core.Common;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JalleVik.CoreSystems.SceneSystem
{
    public class SceneGroupManager : MonoBehaviour
    {
        /// <summary>
        /// Wraps a group and two flags in ObservableVariable values, so code holding this object
        /// can watch them change.
        /// </summary>
        public class SceneGroupData
        {
            public ObservableVariable<SceneGroup> SceneGroup { get; private set; } = new();
            public ObservableVariable<bool> IsLoaded { get; private set; } = new(false);
            public ObservableVariable<bool> IsActive { get; private set; } = new(false);

            public void SetLoaded(bool isLoaded)
            {
                IsLoaded.Value = isLoaded;
            }

            public void SetActive(bool isActive)
            {
                IsActive.Value = isActive;
            }

            public void SetActiveSceneGroup(SceneGroup sceneGroup)
            {
                // Rejects null here. OnRelease later writes null into SceneGroup.Value directly
                // and skips this check.
                if (sceneGroup == null)
                    throw new ArgumentNullException(nameof(sceneGroup), "Scene group cannot be null.");
                SceneGroup.Value = sceneGroup;
            }
        }

        public class LoadingProgress : IProgress<float>
        {
            /// <summary>
            /// A ratio of 1 passes values through unchanged: Report(0.45f) raises Progressed with
            /// 0.45.
            /// </summary>
            private const float RATIO = 1f;

            public event Action<float> Progressed = _ => { };

            public void Report(float value)
            {
                Progressed?.Invoke(value / RATIO);
            }

            public void Reset()
            {
                Progressed?.Invoke(0f);
            }

            public void Complete()
            {
                Progressed?.Invoke(1f);
            }
        }

        /// <summary>
        /// The only field is a list reference, so every copy shares one list. A copy passed by
        /// value to a method adds to the caller's list.
        /// </summary>
        public readonly struct AsyncOperationGroup
        {
            public readonly List<AsyncOperation> Operations;

            public List<AsyncOperation> CompletedOperations =>
                Operations.FindAll(operation => operation.isDone);

            public bool IsEmpty => Operations.Count == 0;
            /// <summary>
            /// TrueForAll is true on an empty list, so a group with no operations counts as
            /// completed at once and the polling loops exit immediately.
            /// </summary>
            public bool IsCompleted => Operations.TrueForAll(operation => operation.isDone);
            public bool IsInProgress => Operations.Exists(operation => !operation.isDone);

            public float GetProgress()
            {
                // Averages the operations' progress. Loads at 0.9 and 0.45 give 0.675, which
                // GetProgressPercentage turns into 67.5.
                return Operations.Count == 0 ? 0 : Operations.Average(operation => operation.progress);
            }

            public float GetProgressPercentage()
            {
                return GetProgress() * 100f;
            }

            /// <summary>
            /// The struct's default value leaves Operations null, so a group must come from one of
            /// these constructors before anything is added.
            /// </summary>
            public AsyncOperationGroup(int initialCapacity)
            {
                if (initialCapacity < 0)
                    throw new ArgumentOutOfRangeException(nameof(initialCapacity),
                        "Initial capacity cannot be negative.");
                Operations = new List<AsyncOperation>(initialCapacity);
            }

            public AsyncOperationGroup(List<AsyncOperation> operations)
            {
                Operations = operations ?? throw new ArgumentNullException(nameof(operations),
                    "Operations list cannot be null.");
            }
        }

        /// <summary>
        /// Each event starts with a no-op handler, so it can be raised before anyone subscribes.
        /// </summary>
        public event Action<string> OnSceneLoaded = _ => { };
        public event Action<string> OnSceneUnloaded = _ => { };
        public event Action<string> OnGroupSceneLoaded = _ => { };
        public event Action<string> OnGroupSceneUnloaded = _ => { };
        public event Action OnInitialized = () => { };

        /// <summary>
        /// Zero-millisecond delays make the polling loops wait only as little as UniTask.Delay
        /// allows between checks.
        /// </summary>
        private static readonly int DELAY_OPERATION = 0;
        private static readonly int DELAY_UNLOAD = 0;
        /// <summary>
        /// Neither CollectUnloadableScenes overload ever puts this scene on an unload list.
        /// </summary>
        private static readonly string BOOTSTRAPPER_SCENE_NAME = "InitGameScene";

        /// <summary>
        /// Set by both load paths and cleared by UnLoadGroupSceneRecent and OnRelease. The unload
        /// methods read it to decide what to unload.
        /// </summary>
        private SceneGroup currentSceneGroup = null;
        private SceneGroupRawdatas sceneGroupRawdatas = null;
        private Dictionary<string, SceneGroupData> sceneGroupData = new();

        private LoadingProgress loadingProgress = null;

        private bool isInitialized = false;

        public bool IsInitialized => isInitialized;

        public SceneGroup CurrentSceneGroup => currentSceneGroup;

        public LoadingProgress GetLoadingProgress()
        {
            return loadingProgress;
        }

        public IReadOnlyDictionary<string, SceneGroupData> GetSceneGroupData()
        {
            return sceneGroupData;
        }

        private void Awake()
        {
            Init();
        }

        public void Init()
        {
            LocatorService.SetMonoInstance(this);

            sceneGroupRawdatas = new SceneGroupRawdatas();
            loadingProgress = new LoadingProgress();
            // The handler is attached before Load because Load raises the event synchronously.
            // That makes IsInitialized true by the time Init returns.
            sceneGroupRawdatas.OnSceneGroupsLoaded += OnSceneGroupsLoaded;
            sceneGroupRawdatas.Load();
        }

        private void OnSceneGroupsLoaded()
        {
            foreach (var sceneGroupSO in sceneGroupRawdatas.GetAll())
            {
                var data = new SceneGroupData();
                data.SetActiveSceneGroup(sceneGroupSO.SceneGroup);
                // Group names are unique and non-empty because SceneGroupRawdatas filters them
                // that way, so each group gets one entry.
                sceneGroupData[sceneGroupSO.SceneGroup.GroupName] = data;
            }

            isInitialized = true;
            OnInitialized?.Invoke();
        }

        public SceneGroupData GetSceneGroupData(string groupName)
        {
            // Returns null for an unknown name.
            sceneGroupData.TryGetValue(groupName, out var data);
            return data;
        }
        
        public async UniTask LoadSceneGroupAsync(SceneGroup sceneGroup, IProgress<float> progress,
            bool reloadDupScenes = false, Action onLoadedCompleted = null,
            System.Threading.CancellationToken cancellationToken = default)
        {
            // The unload runs before the null check, so a null sceneGroup still unloads the open
            // scenes before the exception is thrown. On the first load currentSceneGroup is null,
            // and this unloads nothing.
            await UnloadSceneGroupAsync(cancellationToken);

            currentSceneGroup = sceneGroup ??
                                throw new ArgumentNullException(nameof(sceneGroup),
                                    "Scene group cannot be null.");
            // An empty group becomes current, but no loaded signal is raised and onLoadedCompleted
            // is not called.
            if (currentSceneGroup.Scenes.Count == 0)
            {
                return;
            }

            int sceneCount = currentSceneGroup.Scenes.Count;
            var asyncOperationGroup = new AsyncOperationGroup(sceneCount);
            var loadedScenes = new List<string>();

            // Takes the names of the scenes open after the unload, which include the active scene
            // and the bootstrapper scene that the unload keeps. A group entry with one of these
            // names is not loaded again unless reloadDupScenes is set.
            AddLoadedScenesToList(loadedScenes);

            LoadSceneGroup(sceneGroup, reloadDupScenes, loadedScenes, asyncOperationGroup);

            // If nothing had to be loaded, this returns at once without reporting any progress. A
            // cancellation makes UniTask.Delay throw, so the loaded signal is skipped.
            await ReportProgressUntilComplete(progress, asyncOperationGroup, cancellationToken);

            OnSignalSceneGroupLoaded(onLoadedCompleted);
        }

        public void LoadSceneGroup(SceneGroup sceneGroup, bool reloadDupScenes = false,
            Action onLoadedCompleted = null)
        {
            if (sceneGroup == null || sceneGroup.Scenes.Count == 0)
            {
                return;
            }

            // As in the async load, scenes already open are skipped unless reloadDupScenes is set.
            var loadedScenes = new List<string>();
            AddLoadedScenesToList(loadedScenes);

            foreach (var sceneData in sceneGroup.Scenes)
            {
                if (reloadDupScenes || !loadedScenes.Contains(sceneData.SceneName))
                {
                    // This is a synchronous load. The scene is loaded only at the end of the
                    // frame, so the loaded signal below waits for it.
                    SceneManager.LoadScene(sceneData.SceneName, LoadSceneMode.Additive);
                }
            }

            currentSceneGroup = sceneGroup;
            // The signal makes the group's active scene active, so it waits until that scene,
            // if it is being loaded at all, has loaded.
            var activeSceneName = sceneGroup.GetSceneNameByType(SceneGroupType.ActiveScene);
            // Forget lets this method return without waiting, so OnGroupSceneLoaded and
            // onLoadedCompleted may run after the caller continues. An empty active scene name
            // gives an invalid scene, which ends the wait.
            UniTask.WaitUntil(() => !SceneManager.GetSceneByName(activeSceneName).IsValid() || SceneManager.GetSceneByName(activeSceneName).isLoaded)
                .ContinueWith(() => OnSignalSceneGroupLoaded(onLoadedCompleted)).Forget();
        }

        /// <summary>
        /// progress must not be null here, since Report is called on it directly.
        /// </summary>
        private async UniTask LoadSceneAsync(string sceneName, IProgress<float> progress,
            System.Threading.CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(sceneName))
            {
                return;
            }

            AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            if (asyncOperation == null)
            {
                return;
            }

            // The loop ends when the load is done or when cancellation is requested. OnSceneLoaded
            // is raised in both cases.
            while (!asyncOperation.isDone && !cancellationToken.IsCancellationRequested)
            {
                progress.Report(asyncOperation.progress);
                await UniTask.Delay(DELAY_OPERATION);
            }

            OnSceneLoaded?.Invoke(sceneName);
        }

        private void OnSignalSceneGroupLoaded(Action onLoadedCompleted = null)
        {
            // currentSceneGroup must be set before this runs. If the group has no ActiveScene
            // entry, or that scene isn't loaded, the active scene is left unchanged.
            var activeScene =
                SceneManager.GetSceneByName(currentSceneGroup.GetSceneNameByType(SceneGroupType.ActiveScene));
            if (activeScene.IsValid() && activeScene.isLoaded)
            {
                SceneManager.SetActiveScene(activeScene);
            }

            OnGroupSceneLoaded?.Invoke(currentSceneGroup.GroupName);
            onLoadedCompleted?.Invoke();
        }
        
        private async UniTask ReportProgressUntilComplete(IProgress<float> progress,
            AsyncOperationGroup asyncOperationGroup, System.Threading.CancellationToken cancellationToken = default)
        {
            while (!asyncOperationGroup.IsCompleted)
            {
                progress?.Report(asyncOperationGroup.GetProgress());
                // Cancellation makes this Delay throw OperationCanceledException, which leaves the
                // loop and the caller.
                await UniTask.Delay(DELAY_OPERATION, cancellationToken: cancellationToken);
            }
        }


        private void LoadSceneGroup(SceneGroup sceneGroup, bool reloadDupScenes, List<string> loadedScenes,
            AsyncOperationGroup asyncOperationGroup)
        {
            int sceneCount = sceneGroup.Scenes.Count;
            for (int i = 0; i < sceneCount; i++)
            {
                // sceneData is declared inside the loop, so each completed handler captures its
                // own scene's name.
                var sceneData = sceneGroup.Scenes[i];

                if (reloadDupScenes || !loadedScenes.Contains(sceneData.SceneName))
                {
                    var operation = SceneManager.LoadSceneAsync(sceneData.SceneName, LoadSceneMode.Additive);
                    // This adds to the caller's list, because the struct copy shares it.
                    asyncOperationGroup.Operations.Add(operation);
                    // This fires when the load finishes, not when it is started.
                    operation.completed += _ => OnSceneLoaded?.Invoke(sceneData.SceneName);
                }
            }
        }

        private void AddLoadedScenesToList(List<string> loadedScenes)
        {
            // Lists every scene SceneManager currently holds, by name.
            int sceneCount = SceneManager.sceneCount;
            for (int i = 0; i < sceneCount; i++)
            {
                var scene = SceneManager.GetSceneAt(i);
                loadedScenes.Add(scene.name);
            }
        }

        public async UniTask ReloadSceneGroupRecentNoAsync(Action onLoadedCompleted = null)
        {
            // The group is saved first because the unload sets currentSceneGroup to null. If no
            // group is current, the unload returns early and LoadSceneGroup returns on the null
            // group.
            var groupToReload = currentSceneGroup;
            await UnLoadGroupSceneRecent();
            LoadSceneGroup(groupToReload, true, onLoadedCompleted);
        }

        public async UniTask ReloadSceneGroupRecent(IProgress<float> progress = null,
            System.Threading.CancellationToken cancellationToken = default)
        {
            var groupToReload = currentSceneGroup;
            // The given cancellationToken is passed on to both the unload and the load.
            await UnLoadGroupSceneRecent(cancellationToken);
            // currentSceneGroup is null by now, so the unload inside LoadSceneGroupAsync finds
            // nothing. If no group was current, that call throws ArgumentNullException.
            await LoadSceneGroupAsync(groupToReload, progress, true, default, cancellationToken);
        }

        public SceneGroupData GetRandomSceneGroupData()
        {
            if (sceneGroupData.Count == 0)
            {
                return null;
            }

            // Range with ints excludes its upper bound. A count of 3 picks an index from 0 to 2 in
            // the dictionary's enumeration order.
            int randomIndex = UnityEngine.Random.Range(0, sceneGroupData.Count);
            var key = sceneGroupData.Keys.ElementAt(randomIndex);
            return sceneGroupData[key];
        }

        public async UniTask UnloadSceneGroupAsync(System.Threading.CancellationToken cancellationToken = default)
        {
            var scenesToUnload = new List<string>();
            var activeSceneName = SceneManager.GetActiveScene().name;
            var sceneCount = SceneManager.sceneCount;

            // This collects nothing while no group is current. Otherwise it takes every loaded
            // scene except the active one and the bootstrapper scene, even scenes from other
            // groups.
            CollectUnloadableScenes(scenesToUnload, activeSceneName, sceneCount);

            if (scenesToUnload.Count == 0)
            {
                return;
            }

            var asyncOperationGroup = new AsyncOperationGroup(scenesToUnload.Count);
            UnloadSceneAsync(scenesToUnload, asyncOperationGroup);

            // This loop ignores the token. Neither currentSceneGroup nor OnGroupSceneUnloaded is
            // touched here.
            while (!asyncOperationGroup.IsCompleted)
            {
                await UniTask.Delay(DELAY_UNLOAD);
            }

            await OnReleaseResources(cancellationToken);
        }

        public async UniTask UnloadSceneGroupAsync(string groupName,
            System.Threading.CancellationToken cancellationToken = default)
        {
            if (!sceneGroupData.TryGetValue(groupName, out var groupData))
            {
                return;
            }

            var scenesToUnload = new List<string>();
            var sceneCount = SceneManager.sceneCount;

            // Only loaded scenes listed in the named group are taken, and unlike the overload
            // above, the active scene is not excluded. currentSceneGroup stays as it was.
            CollectUnloadableScenes(scenesToUnload, groupData.SceneGroup.Value.Scenes, sceneCount);

            if (scenesToUnload.Count == 0)
            {
                return;
            }

            var asyncOperationGroup = new AsyncOperationGroup(scenesToUnload.Count);
            UnloadSceneAsync(scenesToUnload, asyncOperationGroup);

            while (!asyncOperationGroup.IsCompleted)
            {
                await UniTask.Delay(DELAY_UNLOAD);
            }

            await OnReleaseResources(cancellationToken);
        }

        public async UniTask UnLoadGroupSceneRecent(System.Threading.CancellationToken cancellationToken = default,
            Action onUnloadedCompleted = null)
        {
            if (currentSceneGroup == null)
            {
                return;
            }

            var scenesToUnload = new List<string>();
            var sceneCount = SceneManager.sceneCount;

            // With no matching scenes there is no early return. The empty operation group counts
            // as completed, so resources are still released and the unloaded signal still fires.
            CollectUnloadableScenes(scenesToUnload, currentSceneGroup.Scenes, sceneCount);

            var asyncOperationGroup = new AsyncOperationGroup(scenesToUnload.Count);
            UnloadSceneAsync(scenesToUnload, asyncOperationGroup);

            // Unlike the other unload loops, this one also stops when cancellation is requested.
            while (!asyncOperationGroup.IsCompleted && !cancellationToken.IsCancellationRequested)
            {
                await UniTask.Delay(DELAY_UNLOAD);
            }

            await OnReleaseResources(cancellationToken);
            OnSignalSceneGroupUnloaded();
            onUnloadedCompleted?.Invoke();
        }

        private void UnloadSceneAsync(List<string> scenes, AsyncOperationGroup asyncOperationGroup)
        {
            foreach (var sceneName in scenes)
            {
                // Scenes for which Unity returns no operation are skipped, with no event.
                var operation = SceneManager.UnloadSceneAsync(sceneName);
                if (operation == null)
                {
                    continue;
                }

                asyncOperationGroup.Operations.Add(operation);
                // OnSceneUnloaded fires when the unload starts, not when it finishes. This differs
                // from the load path.
                OnSceneUnloaded?.Invoke(sceneName);
            }
        }

        public void UnloadSceneAsync(string sceneName, AsyncOperationGroup asyncOperationGroup)
        {
            var operation = SceneManager.UnloadSceneAsync(sceneName);
            if (operation == null)
            {
                return;
            }

            asyncOperationGroup.Operations.Add(operation);
            OnSceneUnloaded?.Invoke(sceneName);
        }

        private void CollectUnloadableScenes(List<string> scenes, string activeSceneName, int sceneCount)
        {
            if (currentSceneGroup == null) return;

            // Walks the scene list from the end, skipping scenes that are not loaded, the active
            // scene and the bootstrapper scene.
            for (int i = sceneCount - 1; i >= 0; i--)
            {
                var scene = SceneManager.GetSceneAt(i);

                if (!scene.isLoaded) continue;
                var sceneName = scene.name;
                if (sceneName == activeSceneName || sceneName == BOOTSTRAPPER_SCENE_NAME) continue;
                scenes.Add(sceneName);
            }
        }

        private void CollectUnloadableScenes(List<string> scenes, List<SceneData> sceneDatas, int sceneCount)
        {
            for (int i = 0; i < sceneCount; i++)
            {
                var scene = SceneManager.GetSceneAt(i);

                if (!scene.isLoaded) continue;

                var sceneName = scene.name;
                // Matches names with ==, which is case-sensitive, unlike the SceneGroup lookups.
                if (sceneDatas.FirstOrDefault(data => data.SceneName == sceneName) == null) continue;
                if (sceneName == BOOTSTRAPPER_SCENE_NAME) continue;
                scenes.Add(sceneName);
            }
        }

        private void OnSignalSceneGroupUnloaded()
        {
            // The group name is null when no group was current.
            OnGroupSceneUnloaded?.Invoke(currentSceneGroup?.GroupName);
            currentSceneGroup = null;
        }

        private async UniTask OnReleaseResources(
            System.Threading.CancellationToken cancellationToken = default)
        {
            // Unused assets are unloaded first, then a full collection runs.
            await Resources.UnloadUnusedAssets().WithCancellation(cancellationToken);
            GC.Collect();
        }

        /// <summary>
        /// Detaches from and drops the raw data, nulls each group and clears all state. Init must
        /// run again before any group data or initialized state is available.
        /// </summary>
        public void OnRelease()
        {
            sceneGroupRawdatas.OnSceneGroupsLoaded -= OnSceneGroupsLoaded;
            sceneGroupRawdatas = null;
            foreach (var data in sceneGroupData.Values)
            {
                data.SceneGroup.Value = null;
            }

            sceneGroupData.Clear();
            currentSceneGroup = null;

            isInitialized = false;
        }
    }
}
