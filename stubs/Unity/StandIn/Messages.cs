// Part of the Unity stand-in, with no Unity counterpart: finds and calls Unity's messages (Awake,
// OnEnable, Update, ...), parameterless methods of any access found by name, with the lookup cached.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The most derived parameterless method of that name, or null.</summary>
        public static MethodInfo Find(Type type, string name)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name), out var cached))
                {
                    return cached;
                }
            }
            MethodInfo found = null;
            for (var t = type; t != null && t != typeof(UnityEngine.Object) && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null)
                {
                    break;
                }
            }
            lock (cache)
            {
                cache[(type, name)] = found;
            }
            return found;
        }

        public static bool Has(object target, string name) => Find(target.GetType(), name) != null;

        /// <summary>Calls the message if the object has it; an exception is logged, as Unity does.</summary>
        public static object Send(object target, string name)
        {
            var method = Find(target.GetType(), name);
            return method == null ? null : Call(target, method, null);
        }

        public static object Call(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
