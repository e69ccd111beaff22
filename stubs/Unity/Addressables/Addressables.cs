// Stand-in for Unity's Addressables package (UnityEngine.AddressableAssets and
// UnityEngine.ResourceManagement.AsyncOperations). There is no asset bundle here: a key or label
// is read as a Resources path, so an address loads the asset at that path and a label loads every
// asset of the type in that folder.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    public struct AsyncOperationHandle<TObject>
    {
        private readonly Operation operation;

        internal AsyncOperationHandle(TObject result, bool succeeded)
        {
            this.operation = new Operation { Result = result, Status = succeeded ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed };
        }

        internal sealed class Operation
        {
            public TObject Result;
            public AsyncOperationStatus Status;
            public bool Released;
        }

        public TObject Result => this.operation == null ? default : this.operation.Result;

        public AsyncOperationStatus Status => this.operation == null ? AsyncOperationStatus.None : this.operation.Status;

        public Task<TObject> Task => System.Threading.Tasks.Task.FromResult(this.Result);

        public bool IsValid() => this.operation != null && !this.operation.Released;

        /// <summary>The load is already done here, so a handler added runs at once.</summary>
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add => value?.Invoke(this);
            remove { }
        }

        internal void Release()
        {
            if (this.operation != null)
            {
                this.operation.Released = true;
            }
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) where TObject : Object
        {
            var asset = Resources.Load<TObject>(key?.ToString());
            return new AsyncOperationHandle<TObject>(asset, asset != null);
        }

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback) where TObject : Object
        {
            var assets = Resources.LoadAll<TObject>(key?.ToString());
            if (callback != null)
            {
                foreach (var asset in assets)
                {
                    callback(asset);
                }
            }
            return new AsyncOperationHandle<IList<TObject>>(assets, assets.Length > 0);
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => handle.Release();
    }
}
