// Stand-in for UnityEngine.Object: names, instance ids, Unity-style null (a destroyed object
// compares equal to null) and destruction at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId = 1;
        private readonly int instanceId = nextInstanceId++;

        /// <summary>True once the object has been destroyed; it then compares equal to null.</summary>
        internal bool IsDestroyed { get; set; }

        public string name { get; set; } = string.Empty;

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => this.instanceId;

        public override string ToString() => this.name + " (" + this.GetType().Name + ")";

        public override int GetHashCode() => this.instanceId;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);

        private static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.IsDestroyed;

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

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (IsAlive(obj))
            {
                obj.DestroyNow();
            }
        }

        /// <summary>Runs the destruction; objects with a hierarchy override it.</summary>
        internal virtual void DestroyNow()
        {
            this.IsDestroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            StandIn.EngineLoop.MarkDontDestroyOnLoad(target);
        }

        public static T FindObjectOfType<T>() where T : Object => FindAnyObjectByType<T>();

        public static T FindAnyObjectByType<T>() where T : Object
        {
            foreach (var o in StandIn.EngineLoop.FindObjects(typeof(T)))
            {
                return (T)o;
            }
            return null;
        }

        public static T FindFirstObjectByType<T>() where T : Object => FindAnyObjectByType<T>();

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var o in StandIn.EngineLoop.FindObjects(typeof(T)))
            {
                list.Add((T)o);
            }
            return list.ToArray();
        }
    }

    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }
}
