// Part of the Unity stand-in, with no Unity counterpart: reads the Resources `.json` asset files.
// A file whose "type" is "GameObject" is a prefab (see README.md) and loads as a template
// GameObject that is in no scene and gets no messages until it is instantiated; any other file is
// a ScriptableObject as AssetReader reads it. Inside a prefab, { "$ref": "id" } points at the
// object or component with that id; { "$asset": "path" } loads another resource, and a prefab
// loaded for a component-typed field gives that component of the prefab's root.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace StandIn
{
    public class PrefabReader : AssetReader
    {
        /// <summary>Assets whose file is being read, by full path, so that assets referring to each other resolve.</summary>
        [ThreadStatic]
        private static Dictionary<string, UnityEngine.Object> inProgress;

        private readonly Dictionary<string, UnityEngine.Object> ids = new Dictionary<string, UnityEngine.Object>(StringComparer.Ordinal);
        private string file = string.Empty;

        /// <summary>Reads one `.json` asset file: a prefab or a ScriptableObject.</summary>
        public static UnityEngine.Object ReadAsset(string file, string name)
        {
            var root = JObject.Parse(File.ReadAllText(file));
            var reader = new PrefabReader { file = Path.GetFullPath(file) };
            if (inProgress == null)
            {
                inProgress = new Dictionary<string, UnityEngine.Object>(StringComparer.Ordinal);
            }
            try
            {
                return (string)root["type"] == "GameObject" ? reader.ReadPrefab(root, name) : reader.ReadScriptableObject(root, name);
            }
            finally
            {
                inProgress.Remove(reader.file);
            }
        }

        private UnityEngine.Object ReadScriptableObject(JObject root, string name)
        {
            var type = FindType((string)root["type"]);
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogWarning("[Resources] " + this.file + ": unknown ScriptableObject type " + root["type"]);
                return null;
            }
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            asset.name = name;
            inProgress[this.file] = asset;
            this.Populate(asset, root["fields"] as JObject);
            Messages.Send(asset, "Awake");
            Messages.Send(asset, "OnEnable");
            return asset;
        }

        private GameObject ReadPrefab(JObject root, string name)
        {
            if (!(root["root"] is JObject node))
            {
                Debug.LogWarning("[Resources] " + this.file + ": a GameObject file needs a \"root\" object");
                return null;
            }
            var pending = new List<(Component component, JObject fields)>();
            var go = this.ReadNode(node, null, pending, name);
            go.name = name;
            inProgress[this.file] = go;
            foreach (var (component, fields) in pending)
            {
                if (fields == null)
                {
                    continue;
                }
                if (component is Transform transform)
                {
                    this.ApplyTransformFields(transform, fields);
                }
                else
                {
                    this.Populate(component, fields);
                }
            }
            return go;
        }

        private GameObject ReadNode(JObject node, Transform parent, List<(Component, JObject)> pending, string defaultName)
        {
            var entries = node["components"] as JArray ?? new JArray();
            var wantsRect = false;
            foreach (var entry in entries)
            {
                if (FindType((string)entry["type"]) == typeof(RectTransform))
                {
                    wantsRect = true;
                }
            }
            var go = GameObject.CreateDetached((string)node["name"] ?? defaultName ?? "GameObject", wantsRect);
            go.activeSelfValue = (bool?)node["active"] ?? true;
            if (node["tag"] != null)
            {
                go.tag = (string)node["tag"];
            }
            if (parent != null)
            {
                go.transform.AttachRaw(parent);
            }
            this.Register((string)node["id"], go);

            var added = new List<Component>();
            foreach (var token in entries)
            {
                if (!(token is JObject entry))
                {
                    continue;
                }
                var type = FindType((string)entry["type"]);
                Component component;
                if (type == null || !typeof(Component).IsAssignableFrom(type))
                {
                    Debug.LogWarning("[Resources] " + this.file + ": unknown component type " + entry["type"]);
                    // An entry whose type is not a known Component is dropped here with a warning,
                    // so the loaded object has fewer components than its file lists, while a Unity
                    // prefab keeps a missing-script slot in that place.
                    continue;
                }
                if (typeof(Transform).IsAssignableFrom(type))
                {
                    component = go.transform;
                }
                else
                {
                    component = go.AddComponentDetached(type, false);
                    added.Add(component);
                }
                if (component is Behaviour behaviour && entry["enabled"] != null)
                {
                    behaviour.enabledValue = (bool)entry["enabled"];
                }
                this.Register((string)entry["id"], component);
                pending.Add((component, entry["fields"] as JObject));
            }
            foreach (var component in added)
            {
                go.AddRequiredComponents(component.GetType());
            }
            if (node["children"] is JArray children)
            {
                foreach (var child in children)
                {
                    if (child is JObject childNode)
                    {
                        this.ReadNode(childNode, go.transform, pending, null);
                    }
                }
            }
            return go;
        }

        private void Register(string id, UnityEngine.Object target)
        {
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            if (this.ids.ContainsKey(id))
            {
                Debug.LogWarning("[Resources] " + this.file + ": id " + id + " is used twice");
            }
            this.ids[id] = target;
        }

        /// <summary>Transform values are properties (anchoredPosition, sizeDelta, localScale, ...): set them by name.</summary>
        private void ApplyTransformFields(Transform transform, JObject fields)
        {
            foreach (var property in fields.Properties())
            {
                var info = transform.GetType().GetProperty(property.Name, BindingFlags.Instance | BindingFlags.Public);
                if (info == null || !info.CanWrite)
                {
                    Debug.LogWarning("[Resources] " + this.file + ": " + transform.GetType().Name + " has no settable property " + property.Name);
                    continue;
                }
                info.SetValue(transform, this.ReadValue(property.Value, info.PropertyType));
            }
        }

        protected override bool TryResolveReference(JObject token, Type type, out object value)
        {
            if (token.TryGetValue("$ref", out var id))
            {
                value = this.Resolve((string)id, type);
                return true;
            }
            if (token.TryGetValue("$asset", out var pathToken) && inProgress != null &&
                inProgress.TryGetValue(Path.GetFullPath(Path.Combine(Resources.Root, (string)pathToken + ".json")), out var loading))
            {
                // An asset that is being read refers back to this one: give the object under construction.
                value = type.IsInstanceOfType(loading) ? loading : loading is GameObject prefabRoot && IsComponentType(type) ? prefabRoot.GetComponent(type) : null;
                return true;
            }
            if (token.TryGetValue("$asset", out var path) && IsComponentType(type))
            {
                object asset = Resources.Load((string)path, type);
                if (asset == null)
                {
                    var prefab = Resources.Load<GameObject>((string)path);
                    asset = prefab != null ? prefab.GetComponent(type) : null;
                }
                if (asset == null)
                {
                    Debug.LogWarning("[Resources] " + this.file + ": no " + type.Name + " at " + path);
                }
                value = asset;
                return true;
            }
            return base.TryResolveReference(token, type, out value);
        }

        private static bool IsComponentType(Type type) => typeof(Component).IsAssignableFrom(type) || type.IsInterface;

        private object Resolve(string id, Type type)
        {
            if (id == null || !this.ids.TryGetValue(id, out var target))
            {
                Debug.LogWarning("[Resources] " + this.file + ": no object with id " + id);
                return null;
            }
            if (type.IsInstanceOfType(target))
            {
                return target;
            }
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (type == typeof(GameObject))
            {
                return go;
            }
            if (IsComponentType(type) && go != null)
            {
                var component = go.GetComponent(type);
                if (component != null)
                {
                    return component;
                }
            }
            Debug.LogWarning("[Resources] " + this.file + ": id " + id + " is not a " + type.Name);
            return null;
        }
    }
}
