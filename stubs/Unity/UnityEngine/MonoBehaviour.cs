// Stand-in for UnityEngine.MonoBehaviour: the base of game scripts. Messages (Awake, OnEnable,
// Start, Update, LateUpdate, OnDisable, OnDestroy) are non-public methods found by name and called
// by StandIn.World from the player loop; coroutines run there too.
using System;
using System.Collections;
using System.Threading;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Start has been sent.</summary>
        internal bool started;

        internal override void OnEnableInternal() => StandIn.World.RegisterBehaviour(this);

        internal override void OnDisableInternal() => StandIn.World.UnregisterBehaviour(this);

        internal override void OnDeactivatedInternal() => StandIn.World.StopCoroutines(this, null);

        /// <summary>Runs the routine up to its first yield now, then from the player loop.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!StandIn.World.IsRunning(this.gameObject))
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + this.name + "' is inactive!");
                return null;
            }
            return StandIn.World.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
            {
                routine.Stop();
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine != null)
            {
                StandIn.World.StopCoroutines(this, c => c.root == routine);
            }
        }
    }
}
