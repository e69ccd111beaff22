using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
namespace JalleVik.CoreSystems.Database.Services.ResourceSOService
{
       /// <summary>
       /// This class is used to load data from the Resources folder.
       /// It provides methods to load all assets of a specific type and to load a specific asset by name.
       /// </summary>
    public class ResourceSOServiceGeneric<T> : ILoadDataService<T> where T : ScriptableObject
    {
        /// <summary>
        /// Set once by a constructor and used as the folder for every load.
        /// </summary>
        protected readonly string RESOURCE_PATH;

        #region Constructors
        public ResourceSOServiceGeneric()
        {
            RESOURCE_PATH = string.Empty;
        }

        public ResourceSOServiceGeneric(string resourcePath)
        {
            RESOURCE_PATH = resourcePath;
        }

        public ResourceSOServiceGeneric(ResourceSOServiceGeneric<T> service)
        {
            RESOURCE_PATH = service.RESOURCE_PATH;
        }
        #endregion

        /// <summary>
        /// Each call runs Resources.LoadAll again and caches nothing. The count and HasResources
        /// also load the whole folder.
        /// </summary>
        public T[] LoadSOResources() => Resources.LoadAll<T>(RESOURCE_PATH);

        public List<T> LoadSOResourcesAsList() => new List<T>(Resources.LoadAll<T>(RESOURCE_PATH));

        public IEnumerable<T> LoadSOResourcesAsEnumerable() => Resources.LoadAll<T>(RESOURCE_PATH).AsEnumerable();

        /// <summary>
        /// With path "Configs" and name "Enemy", this loads "Configs/Enemy"; with an empty path it
        /// loads "Enemy". It returns null when no T exists there.
        /// </summary>
        public T LoadOneSOResource(string resourceName) => Resources.Load<T>(string.IsNullOrEmpty(RESOURCE_PATH) ? resourceName : RESOURCE_PATH + "/" + resourceName);

        /// <summary>
        /// Returns null when the folder holds no T. Otherwise it returns whichever asset Unity
        /// lists first.
        /// </summary>
        public T LoadFirstSOResource() => Resources.LoadAll<T>(RESOURCE_PATH).FirstOrDefault();

        /// <summary>
        /// Lets a service stand in for its path string, and the next operator lets a path stand in
        /// for a service.
        /// </summary>
        public static implicit operator string(ResourceSOServiceGeneric<T> service) => service.RESOURCE_PATH;

        public static implicit operator ResourceSOServiceGeneric<T>(string resourcePath) => new(resourcePath);

        public string ToDebugString() => $"ResourceSOServiceGeneric<{typeof(T).Name}> | Path: {RESOURCE_PATH}";

        #region Object Overrides
        /// <summary>
        /// The hash depends only on the path.
        /// </summary>
        public override int GetHashCode() => RESOURCE_PATH.GetHashCode();
        public override string ToString() => RESOURCE_PATH;
        #endregion

        /// <summary>
        /// Lấy tổng số assets hiện có tại Resources path
        /// </summary>
        public int GetLoadedResourceCount() => Resources.LoadAll<T>(RESOURCE_PATH).Length;


        /// <summary>
        /// Kiểm tra service có dữ liệu hay không
        /// </summary>
        public bool HasResources() => GetLoadedResourceCount() > 0;

    }

}
