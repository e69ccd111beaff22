// Stand-in for UnityEngine.GameObject: a named node with a Transform and components, active or
// not, living in a scene (or in no scene when it is a prefab template read from Resources).
// Activation, destruction and the scenes are run by StandIn.World.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>The components in order; the first is always the Transform.</summary>
        internal readonly List<Component> components = new List<Component>();

        internal bool activeSelfValue = true;

        /// <summary>The scene whose root list holds this object; null for children and templates.</summary>
        internal StandIn.SceneData rootScene;

        private Transform transformValue;
        private string tagValue = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        /// <summary>A new active root object in the active scene with the given components (Awake runs on each).</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var wantsRect = components != null && Array.Exists(components, t => t == typeof(RectTransform));
            this.SetTransform(wantsRect ? new RectTransform() : new Transform());
            StandIn.World.AddRoot(this, StandIn.World.ActiveSceneData);
            if (components != null)
            {
                foreach (var type in components)
                {
                    this.AddComponent(type);
                }
            }
        }

        /// <summary>A new object in no scene (prefab templates and clones under construction).</summary>
        private GameObject(string name, bool rect)
        {
            this.name = name;
            this.SetTransform(rect ? new RectTransform() : new Transform());
        }

        internal static GameObject CreateDetached(string name, bool rect) => new GameObject(name, rect);

        public Transform transform => this.transformValue;

        public GameObject gameObject => this;

        public string tag
        {
            get => this.tagValue;
            // Any string is accepted here, and null or empty becomes Untagged, whereas Unity
            // rejects a tag that is not defined in the Tag Manager.
            set => this.tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        public bool activeSelf => this.activeSelfValue;

        /// <summary>Active itself and all its parents.</summary>
        public bool activeInHierarchy
        {
            get
            {
                for (var t = this.transformValue; t != null; t = t.parentTransform)
                {
                    if (!t.owner.activeSelfValue)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>The scene of the hierarchy's root; an invalid scene for a prefab template.</summary>
        public Scene scene
        {
            get
            {
                var data = this.OwnerScene;
                return data == null ? default : new Scene(data.Handle);
            }
        }

        internal StandIn.SceneData OwnerScene => this.transformValue.root.owner.rootScene;

        /// <summary>Sends OnEnable or OnDisable down the hierarchy when the active state in the scene changes.</summary>
        public void SetActive(bool value)
        {
            if (this.activeSelfValue == value || this.IsDestroyed)
            {
                return;
            }
            var was = StandIn.World.IsRunning(this);
            this.activeSelfValue = value;
            StandIn.World.RunningChanged(this, was);
        }

        internal void SetTransform(Transform transform)
        {
            transform.owner = this;
            this.transformValue = transform;
            if (this.components.Count == 0)
            {
                this.components.Add(transform);
            }
            else
            {
                this.components[0] = transform;
            }
        }

        /// <summary>Swaps the plain Transform for a RectTransform, keeping parent, children and local values.</summary>
        private RectTransform ReplaceWithRectTransform()
        {
            var old = this.transformValue;
            var rect = new RectTransform();
            rect.TakeOverFrom(old);
            this.SetTransform(rect);
            rect.localPosition = old.localPosition;
            old.MarkDestroyed();
            return rect;
        }

        internal override void DestroyNow()
        {
            StandIn.World.DestroyGameObject(this);
        }

        // ---- Components -------------------------------------------------------------------------

        public T AddComponent<T>() where T : Component => (T)this.AddComponent(typeof(T));

        /// <summary>Adds a component; on an object active in a scene it gets Awake, then OnEnable.</summary>
        public Component AddComponent(Type componentType)
        {
            if (componentType == null)
            {
                throw new ArgumentNullException(nameof(componentType));
            }
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType.IsInterface)
            {
                Debug.LogError("AddComponent: " + componentType.FullName + " is not a component type that can be added");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(this.transformValue is RectTransform))
                {
                    return this.ReplaceWithRectTransform();
                }
                return this.transformValue;
            }
            var component = this.AddComponentDetached(componentType, true);
            if (StandIn.World.IsRunning(this))
            {
                StandIn.World.SendAwakeAndEnable(component);
            }
            return component;
        }

        /// <summary>Creates and attaches a component with no messages (prefab reading and cloning).</summary>
        internal Component AddComponentDetached(Type componentType, bool addRequired)
        {
            if (addRequired)
            {
                this.AddRequiredComponents(componentType);
            }
            Component component;
            try
            {
                component = (Component)Activator.CreateInstance(componentType, true);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            component.owner = this;
            this.components.Add(component);
            return component;
        }

        /// <summary>Adds the components that [RequireComponent] on the type asks for and that are missing.</summary>
        internal void AddRequiredComponents(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                var required = require.m_Type0;
                if (required != null && this.GetComponent(required) == null)
                {
                    this.AddComponent(required);
                }
            }
        }

        public T GetComponent<T>()
        {
            foreach (var c in this.components)
            {
                if (c is T match && !c.IsDestroyed)
                {
                    return match;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in this.components)
            {
                if (type.IsInstanceOfType(c) && !c.IsDestroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            this.GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in this.components)
            {
                if (c is T match && !c.IsDestroyed)
                {
                    results.Add(match);
                }
            }
        }

        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (var c in this.components)
            {
                if (type.IsInstanceOfType(c) && !c.IsDestroyed)
                {
                    list.Add(c);
                }
            }
            return list.ToArray();
        }

        /// <summary>Self first, then the children depth-first; inactive objects are skipped unless asked for.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            foreach (var c in this.ComponentsInChildren(includeInactive))
            {
                if (c is T match)
                {
                    return match;
                }
            }
            return default;
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            foreach (var c in this.ComponentsInChildren(includeInactive))
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            this.GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results) => this.GetComponentsInChildren(false, results);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (var c in this.ComponentsInChildren(includeInactive))
            {
                if (c is T match)
                {
                    results.Add(match);
                }
            }
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            foreach (var c in this.ComponentsInChildren(includeInactive))
            {
                if (type.IsInstanceOfType(c))
                {
                    list.Add(c);
                }
            }
            return list.ToArray();
        }

        /// <summary>Self first, then each parent up to the root.</summary>
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            foreach (var c in this.ComponentsInParent(includeInactive))
            {
                if (c is T match)
                {
                    return match;
                }
            }
            return default;
        }

        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            foreach (var c in this.ComponentsInParent(includeInactive))
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            this.GetComponentsInParent(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (var c in this.ComponentsInParent(includeInactive))
            {
                if (c is T match)
                {
                    results.Add(match);
                }
            }
        }

        private IEnumerable<Component> ComponentsInChildren(bool includeInactive)
        {
            if (!includeInactive && !this.activeInHierarchy)
            {
                yield break;
            }
            var stack = new Stack<Transform>();
            stack.Push(this.transformValue);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                var go = t.owner;
                if (go.IsDestroyed || (!includeInactive && !go.activeSelfValue))
                {
                    continue;
                }
                foreach (var c in go.components.ToArray())
                {
                    if (!c.IsDestroyed)
                    {
                        yield return c;
                    }
                }
                for (var i = t.children.Count - 1; i >= 0; i--)
                {
                    stack.Push(t.children[i]);
                }
            }
        }

        private IEnumerable<Component> ComponentsInParent(bool includeInactive)
        {
            for (var t = this.transformValue; t != null; t = t.parentTransform)
            {
                var go = t.owner;
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var c in go.components.ToArray())
                {
                    if (!c.IsDestroyed)
                    {
                        yield return c;
                    }
                }
            }
        }

        // ---- Finding ----------------------------------------------------------------------------

        /// <summary>The first active object with that name; a name with '/' is matched as a path from a parent.</summary>
        public static GameObject Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            var fromRoot = name.StartsWith("/", StringComparison.Ordinal);
            var parts = name.Trim('/').Split('/');
            foreach (var go in StandIn.World.AllGameObjects(false))
            {
                if (MatchesPath(go.transform, parts, fromRoot))
                {
                    return go;
                }
            }
            return null;
        }

        private static bool MatchesPath(Transform t, string[] parts, bool fromRoot)
        {
            for (var i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || t.owner.name != parts[i])
                {
                    return false;
                }
                t = t.parentTransform;
            }
            return !fromRoot || t == null;
        }
    }
}
