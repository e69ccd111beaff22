/*
 * Contract for loading a list of ScriptableObjects of type T asynchronously with UniTask, plus a
 * Release call.
 */
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;

public interface ISODataLoader<T> where T : ScriptableObject
{
    UniTask<IList<T>> LoadAsync();
    void Release();
}
