// Replacement for Cysharp's UniTask (Cysharp.Threading.Tasks), written from the project's calls.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>An awaitable without result; usable as an async return type. Waits complete on Engine.Frame.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        private readonly UniTaskPromise _promise; // null: completed successfully

        internal UniTask(UniTaskPromise promise)
        {
            _promise = promise;
        }

        public static UniTask<T> FromResult<T>(T value)
        {
            return new UniTask<T>(value);
        }

        public static UniTask Delay(int millisecondsDelay)
        {
            return Delay(TimeSpan.FromMilliseconds(millisecondsDelay));
        }

        /// <summary>Completes on the first frame at which engine time since the call reaches the delay (at least the next frame).</summary>
        public static UniTask Delay(TimeSpan delayTimeSpan)
        {
            // A negative delay completes on the next frame here, because Remaining is already
            // below the threshold. UniTask's own Delay throws ArgumentOutOfRangeException for a
            // negative TimeSpan.
            var promise = new UniTaskPromise();
            UniTaskRunner.AddWait(promise, (float)delayTimeSpan.TotalSeconds);
            return new UniTask(promise);
        }

        /// <summary>Completes on the next frame.</summary>
        public static UniTask NextFrame()
        {
            return Delay(TimeSpan.Zero);
        }

        /// <summary>Runs without being awaited; a fault is logged.</summary>
        public void Forget()
        {
            _promise?.Forget();
        }

        public Awaiter GetAwaiter()
        {
            return new Awaiter(_promise);
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly UniTaskPromise _promise;

            internal Awaiter(UniTaskPromise promise)
            {
                _promise = promise;
            }

            public bool IsCompleted => _promise == null || _promise.IsCompleted;

            public void GetResult()
            {
                _promise?.Observe();
            }

            public void OnCompleted(Action continuation)
            {
                if (_promise == null) continuation();
                else _promise.OnCompleted(continuation);
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                OnCompleted(continuation);
            }
        }
    }

    /// <summary>An awaitable with a result; usable as an async return type.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        private readonly UniTaskPromise<T> _promise; // null: completed with _result
        private readonly T _result;

        internal UniTask(UniTaskPromise<T> promise)
        {
            _promise = promise;
            _result = default;
        }

        internal UniTask(T result)
        {
            _promise = null;
            _result = result;
        }

        public void Forget()
        {
            _promise?.Forget();
        }

        public Awaiter GetAwaiter()
        {
            return new Awaiter(this);
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly UniTask<T> _task;

            internal Awaiter(UniTask<T> task)
            {
                _task = task;
            }

            public bool IsCompleted => _task._promise == null || _task._promise.IsCompleted;

            public T GetResult()
            {
                if (_task._promise == null) return _task._result;
                _task._promise.Observe();
                return _task._promise.Result;
            }

            public void OnCompleted(Action continuation)
            {
                if (_task._promise == null) continuation();
                else _task._promise.OnCompleted(continuation);
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                OnCompleted(continuation);
            }
        }
    }

    /// <summary>Lets `await` wait for an engine AsyncOperation (e.g. UnityWebRequestAsyncOperation).</summary>
    public static class UnityAsyncExtensions
    {
        public static AsyncOperationAwaiter GetAwaiter(this AsyncOperation asyncOperation)
        {
            return new AsyncOperationAwaiter(asyncOperation);
        }

        public readonly struct AsyncOperationAwaiter : ICriticalNotifyCompletion
        {
            private readonly AsyncOperation _operation;

            public AsyncOperationAwaiter(AsyncOperation operation)
            {
                _operation = operation;
            }

            public bool IsCompleted => _operation.isDone;

            public void GetResult() { }

            /// <summary>Continues when the operation raises `completed` (directly if it is already done).</summary>
            public void OnCompleted(Action continuation)
            {
                if (_operation.isDone)
                {
                    continuation();
                    return;
                }
                var operation = _operation;
                Action<AsyncOperation> handler = null;
                handler = _ =>
                {
                    operation.completed -= handler;
                    continuation();
                };
                operation.completed += handler;
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                OnCompleted(continuation);
            }
        }
    }
}
