// Stand-in for UnityEngine.ScriptableObject: plain data assets, created in code or read from
// Resources JSON files (see Resources.cs).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = string.Empty;
            StandIn.EngineLoop.InvokeMessage(instance, "Awake");
            StandIn.EngineLoop.InvokeMessage(instance, "OnEnable");
            return instance;
        }
    }
}
