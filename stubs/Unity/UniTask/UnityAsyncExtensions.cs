// Stand-in for UniTask's UnityAsyncExtensions: an engine AsyncOperation awaited as a UniTask that
// completes on the player loop once the operation is done.
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class UnityAsyncExtensions
    {
        public static UniTask WithCancellation(this AsyncOperation asyncOperation, CancellationToken cancellationToken) =>
            asyncOperation.isDone ? UniTask.CompletedTask : UniTask.WaitUntil(() => asyncOperation.isDone, cancellationToken: cancellationToken);
    }
}
