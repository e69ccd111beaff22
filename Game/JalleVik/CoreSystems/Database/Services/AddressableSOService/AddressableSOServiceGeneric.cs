using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using System;
using System.Collections.Generic;

namespace JalleVik.CoreSystems.Database.Services.AddressableSOService
{
    /// <summary>
    /// Service dùng để load ScriptableObject từ Addressables.
    /// Có thể load theo 2 cách:
    /// - LoadAllAsync(): load toàn bộ asset theo Label / Group / Key
    /// - LoadOneAsync(key): load 1 asset cụ thể theo Addressable Key
    /// </summary>
    public class AddressableSOServiceGeneric<T> : IAddressableLoadService<T> where T : ScriptableObject
    {
        protected readonly string LABEL_OR_KEY;

        /// <summary>
        /// Reused while the handle is still valid, also by a call made while it is loading.
        /// ReleaseAll releases it and clears _isLoaded.
        /// </summary>
        protected AsyncOperationHandle<IList<T>> _loadAllHandle;
        protected bool _isLoaded;
        protected readonly Dictionary<string, AsyncOperationHandle<T>> _singleHandles = new Dictionary<string, AsyncOperationHandle<T>>();

        public AddressableSOServiceGeneric(string labelOrKey)
        {
            LABEL_OR_KEY = labelOrKey;
        }

        /// <summary>
        /// Load toàn bộ asset theo label hoặc key dùng chung tag
        /// </summary>
        public async UniTask<IList<T>> LoadAllAsync()
        {
            // Repeat calls await the same handle and return its list, so the assets load once
            // until ReleaseAll, even when a call comes while the first is still loading.
            if (_loadAllHandle.IsValid())
                return await _loadAllHandle.Task;

            // The null callback means no per-asset action runs as each asset arrives.
            _loadAllHandle = Addressables.LoadAssetsAsync<T>(LABEL_OR_KEY, null);

            await _loadAllHandle.Task;

            _isLoaded = true;
            return _loadAllHandle.Result;
        }

        /// <summary>
        /// Load 1 SO theo Addressable key
        /// </summary>
        public async UniTask<T> LoadOneAsync(string key)
        {
            // A handle still loading is awaited, so a second call gets the asset too.
            if (_singleHandles.TryGetValue(key, out var cachedHandle) && cachedHandle.IsValid())
                return await cachedHandle.Task;

            var handle = Addressables.LoadAssetAsync<T>(key);
            // Stored before awaiting, so ReleaseAll can reach the handle even while it is still
            // loading.
            _singleHandles[key] = handle;

            await handle.Task;

            return handle.Result;
        }

        /// <summary>
        /// Release tất cả asset đã load
        /// </summary>
        public void ReleaseAll()
        {
            // Each handle is released once here and then dropped, which keeps releases in step
            // with this service's loads.
            if (_loadAllHandle.IsValid())
            {
                Addressables.Release(_loadAllHandle);
                _isLoaded = false;
            }

            foreach (var pair in _singleHandles)
            {
                if (pair.Value.IsValid())
                    Addressables.Release(pair.Value);
            }

            // Cleared after the loop, because changing a dictionary while enumerating it throws.
            _singleHandles.Clear();
        }

        public override string ToString()
        {
            return $"AddressableSOService<{typeof(T).Name}> | Key: {LABEL_OR_KEY}";
        }
    }
}
