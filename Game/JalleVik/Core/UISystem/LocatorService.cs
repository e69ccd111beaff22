using System;
using System.Collections.Generic;

namespace JalleVik.Core.UISystem
{
    /// <summary>
    /// Service locator: one shared instance per type. GetInstance creates the instance on first
    /// use, since nothing registers the core controllers beforehand; scene objects are registered
    /// with SetMonoInstance by themselves.
    /// </summary>
    public static class LocatorService
    {
        private static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
        private static readonly Dictionary<Type, UnityEngine.Object> monoInstances = new Dictionary<Type, UnityEngine.Object>();

        public static T GetInstance<T>() where T : class
        {
            if (!instances.TryGetValue(typeof(T), out var instance))
            {
                instance = Activator.CreateInstance(typeof(T), true);
                instances[typeof(T)] = instance;
            }
            return (T)instance;
        }

        public static void SetInstance<T>(T instance) where T : class
        {
            instances[typeof(T)] = instance;
        }

        public static bool IsRegistered<T>() where T : class => instances.ContainsKey(typeof(T));

        public static void ReleaseInstance<T>() where T : class
        {
            instances.Remove(typeof(T));
        }

        /// <summary>
        /// Returns the registered scene object, or null when none is registered or it was destroyed.
        /// </summary>
        public static T GetMonoInstance<T>() where T : UnityEngine.Object
        {
            return monoInstances.TryGetValue(typeof(T), out var instance) && instance != null ? (T)instance : null;
        }

        /// <summary>
        /// Registers a scene object; null removes the registration.
        /// </summary>
        public static void SetMonoInstance<T>(T instance) where T : UnityEngine.Object
        {
            if (instance == null)
            {
                monoInstances.Remove(typeof(T));
                return;
            }
            monoInstances[typeof(T)] = instance;
        }

        public static void ReleaseMonoInstance<T>() where T : UnityEngine.Object
        {
            monoInstances.Remove(typeof(T));
        }
    }
}
