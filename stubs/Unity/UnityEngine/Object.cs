// Stand-in for UnityEngine.Object: names, instance ids, Unity-style null (a destroyed object
// compares equal to null), destruction at the end of the frame and the Find* queries.
// Instantiate is in ObjectInstantiate.cs.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public partial class Object
    {
        private static int nextInstanceId;
        private int instanceId = Interlocked.Increment(ref nextInstanceId);
        private string nameValue = string.Empty;
        private CancellationTokenSource destroySource;

        /// <summary>True once the object has been destroyed; it then compares equal to null.</summary>
        internal bool IsDestroyed { get; set; }

        public virtual string name
        {
            get => this.nameValue;
            set => this.nameValue = value ?? string.Empty;
        }

        public int GetInstanceID() => this.instanceId;

        public override string ToString() => this.name + " (" + this.GetType().Name + ")";

        public override int GetHashCode() => this.instanceId;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);

        internal static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.IsDestroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (ReferenceEquals(b, null))
            {
                return !IsAlive(a);
            }
            if (ReferenceEquals(a, null))
            {
                return !IsAlive(b);
            }
            return false;
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => IsAlive(o);

        /// <summary>Destroys at the end of the current frame, or after t seconds.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsAlive(obj))
            {
                return;
            }
            StandIn.EngineLoop.ScheduleDestroy(obj, t);
        }

        /// <summary>Runs the destruction; objects with a hierarchy override it and call MarkDestroyed.</summary>
        internal virtual void DestroyNow()
        {
            this.MarkDestroyed();
        }

        /// <summary>Flags the object destroyed and cancels its destroy token.</summary>
        internal void MarkDestroyed()
        {
            if (this.IsDestroyed)
            {
                return;
            }
            this.IsDestroyed = true;
            var source = this.destroySource;
            if (source != null)
            {
                try
                {
                    source.Cancel();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>A token cancelled when this object is destroyed (already cancelled if it is).</summary>
        internal CancellationToken GetDestroyToken()
        {
            if (this.IsDestroyed)
            {
                return new CancellationToken(true);
            }
            if (this.destroySource == null)
            {
                this.destroySource = new CancellationTokenSource();
            }
            return this.destroySource.Token;
        }

        /// <summary>
        /// The copy that Instantiate makes of an object that is neither a GameObject, a Component
        /// nor a ScriptableObject (a Material, say): a field-by-field copy with its own id. A
        /// stand-in class whose state needs a deeper copy overrides it.
        /// </summary>
        internal virtual Object CloneForInstantiate()
        {
            var copy = (Object)this.MemberwiseClone();
            copy.instanceId = Interlocked.Increment(ref nextInstanceId);
            copy.IsDestroyed = false;
            copy.destroySource = null;
            return copy;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            StandIn.World.DontDestroyOnLoad(target);
        }

        public static T FindAnyObjectByType<T>() where T : Object => (T)FindAnyObjectByType(typeof(T));

        public static T FindAnyObjectByType<T>(FindObjectsInactive findObjectsInactive) where T : Object => (T)FindAnyObjectByType(typeof(T), findObjectsInactive);

        public static Object FindAnyObjectByType(Type type) => FindAnyObjectByType(type, FindObjectsInactive.Exclude);

        public static Object FindAnyObjectByType(Type type, FindObjectsInactive findObjectsInactive)
        {
            foreach (var o in Query(type, findObjectsInactive))
            {
                return o;
            }
            return null;
        }

        public static T FindFirstObjectByType<T>() where T : Object => FindAnyObjectByType<T>();

        public static T FindFirstObjectByType<T>(FindObjectsInactive findObjectsInactive) where T : Object => FindAnyObjectByType<T>(findObjectsInactive);

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsByType<T>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            FindObjectsByType<T>(includeInactive ? FindObjectsInactive.Include : FindObjectsInactive.Exclude, FindObjectsSortMode.None);

        public static Object[] FindObjectsOfType(Type type) => new List<Object>(Query(type, FindObjectsInactive.Exclude)).ToArray();

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => FindObjectsByType<T>(FindObjectsInactive.Exclude, sortMode);

        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
        {
            var list = new List<T>();
            foreach (var o in Query(typeof(T), findObjectsInactive))
            {
                list.Add((T)o);
            }
            if (sortMode == FindObjectsSortMode.InstanceID)
            {
                list.Sort((a, b) => a.GetInstanceID().CompareTo(b.GetInstanceID()));
            }
            return list.ToArray();
        }

        private static IEnumerable<Object> Query(Type type, FindObjectsInactive findObjectsInactive) =>
            findObjectsInactive == FindObjectsInactive.Include ? StandIn.World.FindObjects(type, true) : StandIn.EngineLoop.FindObjects(type);
    }

    public enum FindObjectsInactive
    {
        Exclude,
        Include
    }

    public enum FindObjectsSortMode
    {
        None,
        InstanceID
    }
}
