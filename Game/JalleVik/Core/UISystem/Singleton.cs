/*
 * Gives each MonoBehaviour type T one shared instance: Instance finds an existing T in the scene
 * or creates a GameObject carrying one, under a lock, and Awake destroys later duplicates.
 */
using UnityEngine;

namespace JalleVik.Core.UISystem
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static readonly object @lock = new();
        private static T instance;

        public static T Instance {
            get {
                lock (@lock) {
                    if (instance == null) {
                        instance = FindFirstObjectByType<T>();
                        if (instance == null) {
                            GameObject go = new GameObject(typeof(T).Name);
                            instance = go.AddComponent<T>();
                        }
                    }
                    return instance;
                }
            }
        }

        protected virtual void Awake()
        {
            // The first T to wake claims the slot, and any other T has its whole GameObject
            // destroyed.
            if (instance == null)
                instance = this as T;
            else if (instance != this)
                Destroy(gameObject);
        }
    }
}
