// Stand-in for Cysharp.Threading.Tasks (UniTask): awaitables whose continuations always run on
// the player loop (StandIn.EngineLoop), never on a pool thread. Built over System.Threading.Tasks.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using StandIn;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// Wraps a System.Threading.Tasks.Task in UniTask-shaped structs, where a null task counts as
    /// completed. Async methods that return them are built on AsyncTaskMethodBuilder, and awaiting
    /// one posts the continuation to EngineLoop. Delay, DelayFrame and Yield are predicates that
    /// WaitUntil polls.
    /// </summary>
    public enum UniTaskStatus
    {
        Pending,
        Succeeded,
        Faulted,
        Canceled
    }

    /// <summary>
    /// Only Update and LateUpdate exist in this stub, unlike UniTask's PlayerLoopTiming, which also
    /// has points such as Initialization, EarlyUpdate, FixedUpdate, PreUpdate, PreLateUpdate and
    /// PostLateUpdate.
    /// </summary>
    public enum PlayerLoopTiming
    {
        Update,
        LateUpdate
    }

    /// <summary>An awaitable with no result. The default value is already completed.</summary>
    [AsyncMethodBuilder(typeof(CompilerServices.AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        internal readonly Task task;

        public UniTask(Task task)
        {
            this.task = task;
        }

        public static UniTask CompletedTask => default;

        public UniTaskStatus Status => StatusOf(this.task);

        internal static UniTaskStatus StatusOf(Task task)
        {
            if (task == null || task.Status == TaskStatus.RanToCompletion)
            {
                return UniTaskStatus.Succeeded;
            }
            if (task.IsCanceled)
            {
                return UniTaskStatus.Canceled;
            }
            return task.IsFaulted ? UniTaskStatus.Faulted : UniTaskStatus.Pending;
        }

        public Awaiter GetAwaiter() => new Awaiter(this.task);

        public Task AsTask() => this.task ?? Task.CompletedTask;

        public static UniTask<T> FromResult<T>(T value) => new UniTask<T>(Task.FromResult(value));

        /// <summary>Completes when the given predicate first holds, checked once a frame.</summary>
        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            var source = new TaskCompletionSource<bool>();
            // In this stub the timing argument is ignored, and the poller is added to EngineLoop
            // whatever its value. UniTask instead checks the predicate at the given player-loop
            // point. Delay, DelayFrame and Yield pass their timing through here, so they ignore it
            // as well.
            EngineLoop.AddPoller(() =>
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    source.TrySetCanceled(cancellationToken);
                    return true;
                }
                if (predicate())
                {
                    source.TrySetResult(true);
                    return true;
                }
                return false;
            });
            return new UniTask(source.Task);
        }

        /// <summary>Completes after the given game time (scaled unless told otherwise).</summary>
        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            var end = (ignoreTimeScale ? Time.unscaledTime : Time.time) + millisecondsDelay / 1000f;
            return WaitUntil(() => (ignoreTimeScale ? Time.unscaledTime : Time.time) >= end, delayTiming, cancellationToken);
        }

        public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            var end = Time.frameCount + delayFrameCount;
            return WaitUntil(() => Time.frameCount >= end, delayTiming, cancellationToken);
        }

        /// <summary>Completes on the next frame.</summary>
        public static UniTask Yield(PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default) => DelayFrame(1, timing, cancellationToken);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly Task task;

            public Awaiter(Task task)
            {
                this.task = task;
            }

            public bool IsCompleted => this.task == null || this.task.IsCompleted;

            public void GetResult()
            {
                this.task?.GetAwaiter().GetResult();
            }

            public void OnCompleted(Action continuation) => ContinueOnLoop(this.task, continuation);

            public void UnsafeOnCompleted(Action continuation) => ContinueOnLoop(this.task, continuation);
        }

        internal static void ContinueOnLoop(Task task, Action continuation)
        {
            task.ContinueWith(_ => EngineLoop.Post(continuation), TaskContinuationOptions.ExecuteSynchronously);
        }
    }

    /// <summary>An awaitable with a result.</summary>
    [AsyncMethodBuilder(typeof(CompilerServices.AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        internal readonly Task<T> task;

        public UniTask(Task<T> task)
        {
            this.task = task;
        }

        public UniTaskStatus Status => UniTask.StatusOf(this.task);

        public Awaiter GetAwaiter() => new Awaiter(this.task);

        public Task<T> AsTask() => this.task ?? Task.FromResult(default(T));

        public static implicit operator UniTask(UniTask<T> task) => new UniTask(task.task);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly Task<T> task;

            public Awaiter(Task<T> task)
            {
                this.task = task;
            }

            public bool IsCompleted => this.task == null || this.task.IsCompleted;

            public T GetResult() => this.task == null ? default : this.task.GetAwaiter().GetResult();

            public void OnCompleted(Action continuation) => UniTask.ContinueOnLoop(this.task, continuation);

            public void UnsafeOnCompleted(Action continuation) => UniTask.ContinueOnLoop(this.task, continuation);
        }
    }

    /// <summary>The return type of a fire-and-forget async method.</summary>
    [AsyncMethodBuilder(typeof(CompilerServices.AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }

    public static class UniTaskExtensions
    {
        /// <summary>Runs the task to its end without awaiting it; an exception is logged.</summary>
        public static void Forget(this UniTask task)
        {
            task.AsTask().ContinueWith(t => EngineLoop.Post(() => Debug.LogException(t.Exception.InnerException ?? t.Exception)), TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>Runs the action on the player loop once the task has ended.</summary>
        public static async UniTask ContinueWith(this UniTask task, Action continuationFunction)
        {
            await task;
            continuationFunction();
        }
    }

    /// <summary>A task that the caller completes.</summary>
    public class UniTaskCompletionSource
    {
        private readonly TaskCompletionSource<bool> source = new TaskCompletionSource<bool>();

        public UniTask Task => new UniTask(this.source.Task);

        /// <summary>
        /// This stub offers only TrySetResult, so its task can only succeed or stay pending.
        /// UniTask's UniTaskCompletionSource also has TrySetException and TrySetCanceled.
        /// </summary>
        public bool TrySetResult() => this.source.TrySetResult(true);
    }

}

namespace Cysharp.Threading.Tasks.CompilerServices
{
    public struct AsyncUniTaskMethodBuilder
    {
        private AsyncTaskMethodBuilder builder;

        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder { builder = AsyncTaskMethodBuilder.Create() };

        public UniTask Task => new UniTask(this.builder.Task);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => this.builder.Start(ref stateMachine);

        public void SetStateMachine(IAsyncStateMachine stateMachine) => this.builder.SetStateMachine(stateMachine);

        public void SetResult() => this.builder.SetResult();

        public void SetException(Exception exception) => this.builder.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => this.builder.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => this.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        private AsyncTaskMethodBuilder<T> builder;

        public static AsyncUniTaskMethodBuilder<T> Create() => new AsyncUniTaskMethodBuilder<T> { builder = AsyncTaskMethodBuilder<T>.Create() };

        public UniTask<T> Task => new UniTask<T>(this.builder.Task);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => this.builder.Start(ref stateMachine);

        public void SetStateMachine(IAsyncStateMachine stateMachine) => this.builder.SetStateMachine(stateMachine);

        public void SetResult(T result) => this.builder.SetResult(result);

        public void SetException(Exception exception) => this.builder.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => this.builder.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => this.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AsyncUniTaskVoidMethodBuilder
    {
        private AsyncUniTaskMethodBuilder builder;

        public static AsyncUniTaskVoidMethodBuilder Create() => new AsyncUniTaskVoidMethodBuilder { builder = AsyncUniTaskMethodBuilder.Create() };

        public UniTaskVoid Task
        {
            get
            {
                this.builder.Task.Forget();
                return default;
            }
        }

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => this.builder.Start(ref stateMachine);

        public void SetStateMachine(IAsyncStateMachine stateMachine) => this.builder.SetStateMachine(stateMachine);

        public void SetResult() => this.builder.SetResult();

        public void SetException(Exception exception) => this.builder.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => this.builder.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => this.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }
}
