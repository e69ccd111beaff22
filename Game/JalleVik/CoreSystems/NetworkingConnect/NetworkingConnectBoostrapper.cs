/*
 * Registers itself with LocatorService while it exists and checks reachability through
 * Application.internetReachability. When that check fails, it raises a static event so that a
 * subscriber can show an error message and later run the given actionOnAgree callback.
 */
using System;
using UnityEngine;

namespace JalleVik.CoreSystems.NetworkingConnect
{
    [DisallowMultipleComponent]
    [AddComponentMenu("PribeNo/NetworkingConnectBoostrapper")]
    public class NetworkingConnectBoostrapper : MonoBehaviour
    {
        private void Awake()
        {
            LocatorService.SetMonoInstance(this);
        }

        private void OnDestroy()
        {
            LocatorService.ReleaseMonoInstance<NetworkingConnectBoostrapper>();
        }

        /// <summary>
        /// Because this event is static, its subscribers don't depend on any one instance. With no
        /// subscriber, nothing is shown.
        /// </summary>
        public static event Action<Action> OnRequestShowNetworkErrorMessage;

        /// <summary>
        /// This only reports whether a network route is available, not whether a given server
        /// answers.
        /// </summary>
        public bool IsConnectedToNetwork() => Application.internetReachability != NetworkReachability.NotReachable;

        public void ShowNetworkErrorMessage(Action actionOnAgree = null)
        {
            OnRequestShowNetworkErrorMessage?.Invoke(actionOnAgree);
        }

        public bool CheckAndHandleNetworkConnectivity(Action actionOnAgree = null)
        {
            if (IsConnectedToNetwork()) return true;
            ShowNetworkErrorMessage(actionOnAgree);
            return false;
        }

        /// <summary>
        /// When offline, the error event is raised first and actionIfNotConnected runs after it.
        /// When online, only actionIfConnected runs.
        /// </summary>
        public bool CheckAndHandleNetworkConnectivity(Action actionIfConnected, Action actionIfNotConnected = null,
            Action actionOnAgree = null)
        {
            if (IsConnectedToNetwork())
            {
                actionIfConnected?.Invoke();
                return true;
            }

            ShowNetworkErrorMessage(actionOnAgree);
            actionIfNotConnected?.Invoke();
            return false;
        }
    }
}
