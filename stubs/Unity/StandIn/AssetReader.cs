// Part of the Unity stand-in, with no Unity counterpart: reads asset files written as JSON (see
// README.md) and sets serialized fields the way Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace StandIn
{
    public class AssetReader
    {
        private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        /// <summary>Reads `{ "type": "...", "fields": { ... } }` into a new ScriptableObject.</summary>
        public static UnityEngine.Object ReadScriptableObject(string file, string name)
        {
            var root = JObject.Parse(File.ReadAllText(file));
            var type = FindType((string)root["type"]);
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogWarning("[Resources] " + file + ": unknown ScriptableObject type " + root["type"]);
                return null;
            }
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            asset.name = name;
            new AssetReader().Populate(asset, root["fields"] as JObject);
            EngineLoop.InvokeMessage(asset, "Awake");
            EngineLoop.InvokeMessage(asset, "OnEnable");
            return asset;
        }

        /// <summary>Finds a type by its full name (or, failing that, by its short name) in the loaded assemblies.</summary>
        public static Type FindType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            lock (typeCache)
            {
                if (typeCache.TryGetValue(typeName, out var cached))
                {
                    return cached;
                }
            }
            Type found = null;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                found = assembly.GetType(typeName);
                if (found != null)
                {
                    break;
                }
            }
            if (found == null)
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = Array.FindAll(e.Types, t => t != null);
                    }
                    found = Array.Find(types, t => t.Name == typeName);
                    if (found != null)
                    {
                        break;
                    }
                }
            }
            lock (typeCache)
            {
                typeCache[typeName] = found;
            }
            return found;
        }

        /// <summary>The serialized fields of a type: public ones and those marked [SerializeField], base classes included.</summary>
        public static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(UnityEngine.Object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                    {
                        yield return field;
                    }
                }
            }
        }

        private static FieldInfo FindField(Type type, string name)
        {
            foreach (var field in SerializedFields(type))
            {
                if (field.Name == name)
                {
                    return field;
                }
            }
            // Unity's serializer knows a field only by its own name, so the JsonProperty fallback
            // here has no counterpart there.
            foreach (var field in SerializedFields(type))
            {
                var json = field.GetCustomAttribute<JsonPropertyAttribute>();
                if (json != null && json.PropertyName == name)
                {
                    return field;
                }
            }
            return null;
        }

        /// <summary>Sets the target's serialized fields from a JSON object of field names and values.</summary>
        public void Populate(object target, JObject fields)
        {
            if (fields == null)
            {
                return;
            }
            foreach (var property in fields.Properties())
            {
                // Fields are matched by visibility and attributes alone, so a field of a type
                // Unity won't serialize, such as a Dictionary, is still set here, where Unity's
                // serializer would skip it.
                var field = FindField(target.GetType(), property.Name);
                if (field == null)
                {
                    Debug.LogWarning("[Resources] " + target.GetType().Name + " has no serialized field " + property.Name);
                    continue;
                }
                field.SetValue(target, this.ReadValue(property.Value, field.FieldType));
            }
        }

        /// <summary>
        /// Resolves an object reference written as `{ "$asset": "path" }` (a Resources path). A
        /// subclass adds references inside its own file.
        /// </summary>
        protected virtual bool TryResolveReference(JObject token, Type type, out object value)
        {
            if (token.TryGetValue("$asset", out var path))
            {
                value = Resources.Load((string)path, type);
                return true;
            }
            value = null;
            return false;
        }

        /// <summary>Converts a JSON value to a field's type.</summary>
        public object ReadValue(JToken token, Type type)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                // A JSON null leaves a list, array or [Serializable] class field null here,
                // whereas Unity's serializer never leaves such a field null and gives an empty
                // collection or a new instance instead.
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (token is JObject reference && this.TryResolveReference(reference, type, out var resolved))
            {
                return resolved;
            }
            if (type.IsArray && token is JArray array)
            {
                var elementType = type.GetElementType();
                var result = Array.CreateInstance(elementType, array.Count);
                for (var i = 0; i < array.Count; i++)
                {
                    result.SetValue(this.ReadValue(array[i], elementType), i);
                }
                return result;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && token is JArray list)
            {
                var elementType = type.GetGenericArguments()[0];
                var result = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                {
                    result.Add(this.ReadValue(item, elementType));
                }
                return result;
            }
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                return null;
            }
            if (token is JObject obj && !type.IsPrimitive && !type.IsEnum && type != typeof(string) && !type.IsGenericType && !IsUnityValueType(type))
            {
                // Like Unity's serializer, a class without a parameterless constructor is made without one.
                var instance = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(type, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                this.Populate(instance, obj);
                return instance;
            }
            return token.ToObject(type);
        }

        private static bool IsUnityValueType(Type type) => type.IsValueType && type.Namespace == "UnityEngine";
    }
}
