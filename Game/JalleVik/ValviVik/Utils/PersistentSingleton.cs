using UnityEngine;

namespace JalleVik.ValviVik.Utils
{
    /// <summary>
    /// The first instance of T to wake becomes the instance and lives across scene loads; a later
    /// duplicate destroys its whole GameObject. Subclasses check TryGetInstance after base.Awake to
    /// tell whether they are the kept instance.
    /// </summary>
    public class PersistentSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        /// <summary>
        /// The kept instance, or null when there is none; nothing is created here.
        /// </summary>
        public static T TryGetInstance => instance;

        protected virtual void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(this.gameObject);
                return;
            }

            instance = this as T;
            // Only a root object can survive scene loads, so the instance is detached first.
            this.transform.SetParent(null);
            DontDestroyOnLoad(this.gameObject);
        }
    }
}
