using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using JalleVik.CoreSystems.Database.Services.AddressableSOService;
using UnityEngine;

/// <summary>
/// Loads every T under the service's Addressables label; Release frees them.
/// </summary>
public class AddressablesDataLoader<T> : ISODataLoader<T> where T : ScriptableObject
{
    private readonly AddressableSOServiceGeneric<T> service;

    public AddressablesDataLoader(AddressableSOServiceGeneric<T> service)
    {
        this.service = service;
    }

    public UniTask<IList<T>> LoadAsync() => this.service.LoadAllAsync();

    public void Release() => this.service.ReleaseAll();
}
