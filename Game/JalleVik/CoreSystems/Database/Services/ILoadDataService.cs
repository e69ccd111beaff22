using JalleVik.CoreSystems.Database.Encrypts;
using JalleVik.CoreSystems.Database.Serializers;

using System.Collections.Generic;
using UnityEngine;

namespace JalleVik.CoreSystems.Database.Services
{
    /// <summary>
    /// Provides methods to load data from various sources such as Resources,
    /// and JSON files.
    /// </summary>
    public interface ILoadDataService<T> where T : ScriptableObject
    {
        #region Resources

        /// <summary>
        /// Loads an array of ScriptableObjects of type T from Resources folder, at the path "GameData/SO".
        /// </summary>
        /// <returns>The loaded array of T objects.</returns>
        T[] LoadSOResources();

        /// <summary>
        /// Loads a list of ScriptableObjects of type T from Resources folder, at the path "GameData/SO".
        /// </summary>
        /// <returns>The loaded list of T objects.</returns>
        List<T> LoadSOResourcesAsList();

        /// <summary>
        /// Loads an enumerable of ScriptableObjects of type T from Resources folder, at the path "GameData/SO".
        /// </summary>
        /// <returns>The loaded enumerable of T objects.</returns>
        IEnumerable<T> LoadSOResourcesAsEnumerable();

        /// <summary>
        /// Loads a ScriptableObject of type T with a given name from Resources folder, at the path "GameData/SO".
        /// </summary>
        /// <param name="resourceName">The name of the resource to load.</param>
        /// <returns>The loaded T object, or null if the resource does not exist.</returns>
        T LoadOneSOResource(string resourceName);

        /// <summary>
        /// Loads any ScriptableObject of type T from Resources folder, at the path "GameData/SO".
        /// </summary>
        /// <returns>The loaded T object, or null if no resource exists.</returns>
        T LoadFirstSOResource();

        #endregion
    }
}
