using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace JalleVik.CoreSystems.Database
{
    /// <summary>
    /// Loads every TSO through its loader and keeps a TDTO per key. Null assets, assets with an
    /// empty key and repeated keys (the first wins) are skipped. OnInitCompleted is raised once
    /// the dictionary is filled.
    /// </summary>
    public abstract class BaseDataConfigs<TSO, TDTO> where TSO : ScriptableObject
    {
        private readonly ISODataLoader<TSO> loader;
        private readonly Func<TSO, string> keySelector;
        private readonly Func<TSO, TDTO> valueSelector;

        public Dictionary<string, TDTO> Data { get; } = new Dictionary<string, TDTO>();

        public event Action OnInitCompleted;

        protected BaseDataConfigs(ISODataLoader<TSO> loader, Func<TSO, string> keySelector, Func<TSO, TDTO> valueSelector)
        {
            this.loader = loader;
            this.keySelector = keySelector;
            this.valueSelector = valueSelector;
        }

        public async UniTask LoadAsync()
        {
            var assets = await this.loader.LoadAsync();
            this.Data.Clear();
            if (assets != null)
            {
                foreach (var asset in assets)
                {
                    if (asset == null)
                    {
                        continue;
                    }
                    var key = this.keySelector(asset);
                    if (string.IsNullOrEmpty(key) || this.Data.ContainsKey(key))
                    {
                        continue;
                    }
                    this.Data.Add(key, this.valueSelector(asset));
                }
            }
            this.OnInitCompleted?.Invoke();
        }

        public void Release()
        {
            this.Data.Clear();
            this.OnInitCompleted = null;
            this.loader.Release();
        }
    }
}
