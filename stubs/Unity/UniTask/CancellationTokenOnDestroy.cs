// Stand-in for UniTask's GetCancellationTokenOnDestroy extensions (Cysharp.Threading.Tasks): a
// token that is cancelled when the GameObject is destroyed.
using System;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskCancellationExtensions
    {
        /// <summary>Cancelled when the component's GameObject is destroyed (already cancelled if it is).</summary>
        public static CancellationToken GetCancellationTokenOnDestroy(this Component component)
        {
            if (ReferenceEquals(component, null))
            {
                throw new ArgumentNullException(nameof(component), "component is null.");
            }
            var go = component.gameObject;
            return ReferenceEquals(go, null) ? component.GetDestroyToken() : go.GetDestroyToken();
        }

        /// <summary>Cancelled when the GameObject is destroyed (already cancelled if it is).</summary>
        public static CancellationToken GetCancellationTokenOnDestroy(this GameObject gameObject)
        {
            if (ReferenceEquals(gameObject, null))
            {
                throw new ArgumentNullException(nameof(gameObject), "gameObject is null.");
            }
            return gameObject.GetDestroyToken();
        }
    }
}
