// Stand-in for UnityEngine.MonoBehaviour: the base of game scripts. Messages (Awake, OnEnable,
// Start, Update, LateUpdate, OnDisable, OnDestroy) are non-public methods found by name and called
// by StandIn.World from the player loop; coroutines and Invoke run there too.
using System;
using System.Collections;
using System.Threading;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Start has been sent.</summary>
        internal bool started;

        /// <summary>Cancelled when this behaviour (or its GameObject) is destroyed.</summary>
        public CancellationToken destroyCancellationToken => this.GetDestroyToken();

        public bool useGUILayout { get; set; } = true;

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
            return StandIn.World.StartCoroutine(this, routine, null);
        }

        /// <summary>Starts the IEnumerator-returning method of that name (with at most one argument).</summary>
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var method = value == null
                ? StandIn.Messages.Find(this.GetType(), methodName)
                : this.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)StandIn.Messages.Call(this, method, method.GetParameters().Length == 0 ? null : new[] { value });
            if (routine == null || !StandIn.World.IsRunning(this.gameObject))
            {
                return null;
            }
            return StandIn.World.StartCoroutine(this, routine, methodName);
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

        public void StopCoroutine(string methodName) => StandIn.World.StopCoroutines(this, c => c.methodName == methodName);

        public void StopAllCoroutines() => StandIn.World.StopCoroutines(this, null);

        /// <summary>Calls the named parameterless method after time seconds (game time).</summary>
        public void Invoke(string methodName, float time) => StandIn.World.AddInvoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => StandIn.World.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke() => StandIn.World.CancelInvoke(this, null);

        public void CancelInvoke(string methodName) => StandIn.World.CancelInvoke(this, methodName);

        public bool IsInvoking() => StandIn.World.IsInvoking(this, null);

        public bool IsInvoking(string methodName) => StandIn.World.IsInvoking(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }
}
