// Part of the Unity stand-in, with no Unity counterpart: the copying behind Object.Instantiate.
// Like Unity's serializer, it copies serialized fields only (public ones and [SerializeField]
// ones of serializable types); a reference to an object inside the copied hierarchy is pointed at
// its copy, other object references are kept, and plain values (lists, arrays, [Serializable]
// classes and structs) are copied deeply. Awake and OnEnable run once the whole copy is built.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace StandIn
{
    internal static class Cloner
    {
        private const int MaxDepth = 10;

        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        public static UnityEngine.Object Instantiate(UnityEngine.Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is ScriptableObject scriptable)
            {
                return CloneScriptableObject(scriptable);
            }
            var sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (ReferenceEquals(sourceRoot, null))
            {
                var copy = original.CloneForInstantiate();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            if (parent != null && parent.IsDestroyed)
            {
                parent = null;
            }

            var map = new Dictionary<object, UnityEngine.Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component source, Component copy)>();
            var cloneRoot = CloneTree(sourceRoot, map, pairs);
            cloneRoot.name = sourceRoot.name + "(Clone)";
            foreach (var (source, copy) in pairs)
            {
                CopySerializedFields(source, copy, map, 0);
            }

            var sourceTransform = sourceRoot.transform;
            var transform = cloneRoot.transform;
            if (parent != null)
            {
                transform.AttachRaw(parent);
            }
            else
            {
                World.AddRoot(cloneRoot, World.ActiveSceneData);
            }
            if (position.HasValue)
            {
                transform.rotation = rotation ?? Quaternion.identity;
                transform.position = position.Value;
            }
            else if (parent == null || worldPositionStays)
            {
                transform.rotation = sourceTransform.rotation;
                var worldScale = sourceTransform.lossyScale;
                var parentScale = parent != null ? parent.lossyScale : Vector3.one;
                transform.localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
                transform.position = sourceTransform.position;
            }

            World.Activate(cloneRoot);
            return original is Component ? map[original] : cloneRoot;
        }

        private static float Divide(float a, float b) => b == 0f ? a : a / b;

        /// <summary>Copies the objects and components of the hierarchy, without messages and not yet in a scene.</summary>
        private static GameObject CloneTree(GameObject source, Dictionary<object, UnityEngine.Object> map, List<(Component, Component)> pairs)
        {
            var sourceTransform = source.transform;
            var copy = GameObject.CreateDetached(source.name, sourceTransform is RectTransform);
            copy.activeSelfValue = source.activeSelfValue;
            copy.tag = source.tag;
            map[source] = copy;

            var transform = copy.transform;
            map[sourceTransform] = transform;
            if (sourceTransform is RectTransform sourceRect)
            {
                ((RectTransform)transform).CopyLayoutFrom(sourceRect);
            }
            transform.localPositionValue = sourceTransform.localPositionValue;
            transform.localRotation = sourceTransform.localRotation;
            transform.localScale = sourceTransform.localScale;

            foreach (var component in source.components.ToArray())
            {
                if (component is Transform || component.IsDestroyed)
                {
                    continue;
                }
                var componentCopy = copy.AddComponentDetached(component.GetType(), false);
                if (component is Behaviour behaviour)
                {
                    ((Behaviour)componentCopy).enabledValue = behaviour.enabledValue;
                }
                map[component] = componentCopy;
                pairs.Add((component, componentCopy));
            }
            foreach (var child in sourceTransform.children.ToArray())
            {
                if (child.owner.IsDestroyed)
                {
                    continue;
                }
                var childCopy = CloneTree(child.owner, map, pairs);
                childCopy.transform.AttachRaw(transform);
            }
            return copy;
        }

        private static ScriptableObject CloneScriptableObject(ScriptableObject original)
        {
            var copy = (ScriptableObject)Activator.CreateInstance(original.GetType(), true);
            CopySerializedFields(original, copy, new Dictionary<object, UnityEngine.Object>(ReferenceEqualityComparer.Instance), 0);
            copy.name = original.name + "(Clone)";
            Messages.Send(copy, "Awake");
            Messages.Send(copy, "OnEnable");
            return copy;
        }

        /// <summary>The fields Unity would serialize on the type: public or [SerializeField], of a serializable type.</summary>
        internal static FieldInfo[] SerializableFields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var cached))
                {
                    return cached;
                }
            }
            var list = new List<FieldInfo>();
            foreach (var field in AssetReader.SerializedFields(type))
            {
                if (IsSerializableType(field.FieldType, 0))
                {
                    list.Add(field);
                }
            }
            var fields = list.ToArray();
            lock (fieldCache)
            {
                fieldCache[type] = fields;
            }
            return fields;
        }

        /// <summary>Whether Unity's serializer keeps a field of this type.</summary>
        internal static bool IsSerializableType(Type type, int depth)
        {
            if (depth > 2)
            {
                return false;
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                var element = type.GetElementType();
                return type.GetArrayRank() == 1 && !IsCollection(element) && IsSerializableType(element, depth + 1);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var element = type.GetGenericArguments()[0];
                return !IsCollection(element) && IsSerializableType(element, depth + 1);
            }
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type == typeof(object))
            {
                return false;
            }
            if (type.Namespace != null && type.Namespace.StartsWith("System", StringComparison.Ordinal))
            {
                return false;
            }
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static bool IsCollection(Type type) => type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>));

        /// <summary>Copies the serialized fields of source into target (both of the same type).</summary>
        internal static void CopySerializedFields(object source, object target, Dictionary<object, UnityEngine.Object> map, int depth)
        {
            foreach (var field in SerializableFields(source.GetType()))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), field.FieldType, map, depth));
            }
        }

        private static object CopyValue(object value, Type declaredType, Dictionary<object, UnityEngine.Object> map, int depth)
        {
            if (value is UnityEngine.Object unityObject)
            {
                return map.TryGetValue(unityObject, out var copy) ? copy : unityObject;
            }
            if (value == null)
            {
                // Unity's serializer never leaves a list, array or plain serializable class null.
                if (depth >= MaxDepth || typeof(UnityEngine.Object).IsAssignableFrom(declaredType))
                {
                    return null;
                }
                if (declaredType.IsArray)
                {
                    return Array.CreateInstance(declaredType.GetElementType(), 0);
                }
                if (declaredType.IsGenericType && declaredType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    return Activator.CreateInstance(declaredType);
                }
                if (declaredType.IsClass && declaredType != typeof(string) && IsSerializableType(declaredType, 0))
                {
                    return NewInstance(declaredType);
                }
                return null;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal)
            {
                return value;
            }
            if (depth >= MaxDepth)
            {
                return null;
            }
            if (value is Array array)
            {
                var element = type.GetElementType();
                var copy = Array.CreateInstance(element, array.Length);
                for (var i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), element, map, depth + 1), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var element = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    list.Add(CopyValue(item, element, map, depth + 1));
                }
                return list;
            }
            if (type.IsValueType)
            {
                if (type.Namespace == "UnityEngine")
                {
                    return value;
                }
                // value is already a boxed copy; fix up its inner fields in place.
                CopySerializedFields(value, value, map, depth + 1);
                return value;
            }
            // Copying follows the value's runtime type, not the field's. A derived instance held
            // in a field of a [Serializable] class type is shared with the original when its own
            // class isn't serializable, and is copied as the derived class otherwise. Unity's
            // serializer, without SerializeReference, rebuilds the field's declared type in both
            // cases.
            if (!IsSerializableType(type, 0))
            {
                return value;
            }
            var instance = NewInstance(type);
            CopySerializedFields(value, instance, map, depth + 1);
            return instance;
        }

        private static object NewInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }
    }
}
