using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using JalleVik.CoreSystems.Database.Services.ResourceSOService;
using UnityEngine;

/// <summary>
/// Loads every T under the service's Resources path; completes at once.
/// </summary>
public class ResourcesSODataLoader<T> : ISODataLoader<T> where T : ScriptableObject
{
    private readonly ResourceSOServiceGeneric<T> service;

    public ResourcesSODataLoader(ResourceSOServiceGeneric<T> service)
    {
        this.service = service;
    }

    public UniTask<IList<T>> LoadAsync() => UniTask.FromResult<IList<T>>(this.service.LoadSOResourcesAsList());

    /// <summary>
    /// Resources assets stay with the engine, so there is nothing to free.
    /// </summary>
    public void Release()
    {
    }
}
