/*
 * Keeps reusable VFXInstance objects for one prefab. It holds a FIFO queue of idle instances, a
 * set of instances handed out, and a list of every instance it created. The pool grows without
 * limit: Get creates a new instance whenever the queue is empty, and Return puts an instance back
 * only if this pool handed it out.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JalleVik.ValviVik.VFXSystem
{
    public class VFXPool
    {
        private readonly GameObject prefab;
        private readonly Transform root;
        /// <summary>
        /// FIFO order means the idle instance that was returned first is the one reused next.
        /// </summary>
        private readonly Queue<VFXInstance> available = new Queue<VFXInstance>();
        private readonly HashSet<VFXInstance> active = new HashSet<VFXInstance>();
        /// <summary>
        /// Tracks every instance ever created, idle or active, and Clear uses it to destroy them
        /// all.
        /// </summary>
        private readonly List<VFXInstance> all = new List<VFXInstance>();

        public GameObject Prefab => prefab;
        public int ActiveCount => active.Count;
        public int AvailableCount => available.Count;
        public int TotalCount => all.Count;

        public VFXPool(GameObject prefab, Transform root, int prewarmCount)
        {
            this.prefab = prefab;
            this.root = root;

            // Prewarmed instances are created already deactivated and go straight into the queue.
            for (int i = 0; i < prewarmCount; i++)
                available.Enqueue(CreateInstance());
        }

        public VFXInstance Get()
        {
            VFXInstance instance = available.Count > 0
                ? available.Dequeue()
                : CreateInstance();

            active.Add(instance);
            return instance;
        }

        public void Return(VFXInstance instance)
        {
            // Remove fails for an instance that is already idle or came from elsewhere. A double
            // return therefore cannot queue the same instance twice.
            if (instance == null || !active.Remove(instance))
                return;

            instance.Deactivate();
            // Reparenting comes after Deactivate, which detaches the object to the scene root, so
            // the idle object ends up under root.
            instance.transform.SetParent(root);
            available.Enqueue(instance);
        }

        public void ReturnAll()
        {
            // The set is copied because Return removes from it while looping.
            List<VFXInstance> activeInstances = new List<VFXInstance>(active);

            foreach (VFXInstance instance in activeInstances)
                Return(instance);
        }

        public void Clear()
        {
            // Object.Destroy takes effect at the end of the frame. The references are dropped
            // right away, so the pool is empty as soon as this returns.
            foreach (VFXInstance instance in all)
            {
                if (instance != null)
                    Object.Destroy(instance.gameObject);
            }

            available.Clear();
            active.Clear();
            all.Clear();
        }

        private VFXInstance CreateInstance()
        {
            GameObject instance = Object.Instantiate(prefab, root);
            instance.name = prefab.name + "_VFX";

            // An existing VFXInstance on the prefab is reused, and only prefabs without one get
            // the component added.
            VFXInstance poolable = instance.GetComponent<VFXInstance>();
            if (poolable == null)
                poolable = instance.AddComponent<VFXInstance>();

            poolable.Initialize(prefab);
            // Deactivate hides the new object and resets its state before it is queued or handed
            // out.
            poolable.Deactivate();

            all.Add(poolable);
            return poolable;
        }
    }
}
