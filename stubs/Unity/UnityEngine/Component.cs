// Stand-in for UnityEngine.Component and UnityEngine.Behaviour: a part attached to a GameObject.
// The lookups forward to the GameObject; the lifecycle flags (Awake called, OnEnable called) are
// kept here and driven by StandIn.World.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        /// <summary>Awake has been sent.</summary>
        internal bool awakeCalled;

        /// <summary>OnEnable has been sent and OnDisable not since.</summary>
        internal bool enableCalled;

        public GameObject gameObject => this.owner;

        public Transform transform => this.owner?.transform;

        public override string name
        {
            get => this.owner != null ? this.owner.name : base.name;
            set
            {
                if (this.owner != null)
                {
                    this.owner.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public string tag
        {
            get => this.owner.tag;
            set => this.owner.tag = value;
        }

        /// <summary>Whether OnEnable/OnDisable apply to this component now (a Behaviour's enabled flag).</summary>
        internal virtual bool WantsEnable => true;

        /// <summary>Whether the stand-in sends messages (Awake, OnEnable, ...) to this component at all.</summary>
        internal virtual bool ReceivesMessages => true;

        /// <summary>Called when OnEnable is about to be sent (MonoBehaviour joins the update list).</summary>
        internal virtual void OnEnableInternal() { }

        /// <summary>Called when OnDisable is about to be sent.</summary>
        internal virtual void OnDisableInternal() { }

        /// <summary>Called when the GameObject is deactivated (MonoBehaviour stops its coroutines).</summary>
        internal virtual void OnDeactivatedInternal() { }

        internal override void DestroyNow()
        {
            if (this.IsDestroyed)
            {
                return;
            }
            if (this is Transform)
            {
                Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead (" + this.name + ")");
                return;
            }
            StandIn.World.DestroyComponent(this);
        }

        public T GetComponent<T>() => this.owner.GetComponent<T>();

        public Component GetComponent(Type type) => this.owner.GetComponent(type);

        public T[] GetComponents<T>() => this.owner.GetComponents<T>();

        public void GetComponents<T>(List<T> results) => this.owner.GetComponents(results);

        public Component[] GetComponents(Type type) => this.owner.GetComponents(type);

        public T GetComponentInChildren<T>(bool includeInactive = false) => this.owner.GetComponentInChildren<T>(includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive = false) => this.owner.GetComponentInChildren(type, includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => this.owner.GetComponentsInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => this.owner.GetComponentsInChildren(includeInactive, results);

        public void GetComponentsInChildren<T>(List<T> results) => this.owner.GetComponentsInChildren(false, results);

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => this.owner.GetComponentsInChildren(type, includeInactive);

        public T GetComponentInParent<T>(bool includeInactive = false) => this.owner.GetComponentInParent<T>(includeInactive);

        public Component GetComponentInParent(Type type, bool includeInactive = false) => this.owner.GetComponentInParent(type, includeInactive);

        public T[] GetComponentsInParent<T>(bool includeInactive = false) => this.owner.GetComponentsInParent<T>(includeInactive);

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) => this.owner.GetComponentsInParent(includeInactive, results);
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        /// <summary>Enabling sends OnEnable and disabling OnDisable while the GameObject is active in a scene.</summary>
        public bool enabled
        {
            get => this.enabledValue;
            set
            {
                if (this.enabledValue == value)
                {
                    return;
                }
                this.enabledValue = value;
                StandIn.World.EnabledChanged(this);
            }
        }

        /// <summary>True while enabled on an active GameObject (after OnEnable has been sent).</summary>
        public bool isActiveAndEnabled => this.enableCalled && !this.IsDestroyed;

        internal override bool WantsEnable => this.enabledValue;
    }
}
