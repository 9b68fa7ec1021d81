// Replacement for UniTask's completion sources and async method builders, written from the project's calls.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>The state behind a UniTask: pending, succeeded or faulted; continuations are invoked directly.</summary>
    internal class UniTaskPromise
    {
        private List<Action> _continuations = new List<Action>();
        private ExceptionDispatchInfo _exception;
        private bool _observed;

        public bool IsCompleted { get; private set; }

        public void OnCompleted(Action continuation)
        {
            if (IsCompleted)
            {
                continuation();
                return;
            }
            // Every added continuation is kept and run, so a task here can be awaited several
            // times; UniTask's own pooled sources allow one await and throw
            // InvalidOperationException on a second.
            _continuations.Add(continuation);
        }

        /// <summary>Marks the outcome as seen by an awaiter; rethrows a fault.</summary>
        public void Observe()
        {
            _observed = true;
            _exception?.Throw();
        }

        public void Forget()
        {
            OnCompleted(() =>
            {
                _observed = true;
                if (_exception != null) Debug.LogException(_exception.SourceException);
            });
        }

        public void SetException(Exception exception)
        {
            if (IsCompleted) return;
            _exception = ExceptionDispatchInfo.Capture(exception);
            // UniTask itself reports an unobserved fault through
            // UniTaskScheduler.UnobservedTaskException when its exception holder is finalized.
            // This stub logs it one frame later instead, and only when no continuation was waiting
            // at the time of the fault.
            if (_continuations.Count == 0)
            {
                // Nobody waits yet: if still nobody has looked at it by the next frame, log it.
                UniTaskRunner.AddWait(null, 0f, () =>
                {
                    if (!_observed) Debug.LogException(exception);
                });
            }
            Finish();
        }

        protected void Finish()
        {
            if (IsCompleted) return;
            IsCompleted = true;
            var continuations = _continuations;
            _continuations = null;
            foreach (var continuation in continuations)
            {
                try
                {
                    continuation();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        public void SetResult()
        {
            Finish();
        }
    }

    internal sealed class UniTaskPromise<T> : UniTaskPromise
    {
        public T Result { get; private set; }

        public void SetResult(T result)
        {
            if (IsCompleted) return;
            Result = result;
            Finish();
        }
    }

    /// <summary>Per-frame waits (Delay, NextFrame), counted on Engine.Frame from the frame after the call.</summary>
    internal static class UniTaskRunner
    {
        private sealed class Wait
        {
            public UniTaskPromise Promise;
            public Action Callback;
            public float Remaining;
            public int CreatedFrame;
        }

        private static readonly List<Wait> Waits = new List<Wait>();

        static UniTaskRunner()
        {
            Engine.Frame += Update;
        }

        internal static void AddWait(UniTaskPromise promise, float seconds, Action callback = null)
        {
            Waits.Add(new Wait { Promise = promise, Callback = callback, Remaining = seconds, CreatedFrame = Time.frameCount });
        }

        private static void Update()
        {
            foreach (var wait in Waits.ToArray())
            {
                if (wait.CreatedFrame == Time.frameCount) continue;
                wait.Remaining -= Time.deltaTime;
                if (wait.Remaining > 1e-5f) continue;
                Waits.Remove(wait);
                try
                {
                    wait.Callback?.Invoke();
                    wait.Promise?.SetResult();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        private UniTaskPromise _promise;
        private Action _moveNext;

        public static AsyncUniTaskMethodBuilder Create() => default;

        public UniTask Task => new UniTask(_promise ??= new UniTaskPromise());

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
            _moveNext = stateMachine.MoveNext;
        }

        public void SetResult()
        {
            (_promise ??= new UniTaskPromise()).SetResult();
        }

        public void SetException(Exception exception)
        {
            (_promise ??= new UniTaskPromise()).SetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            _promise ??= new UniTaskPromise();
            awaiter.OnCompleted(Builder.MoveNextOf(ref _moveNext, ref stateMachine));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            _promise ??= new UniTaskPromise();
            awaiter.UnsafeOnCompleted(Builder.MoveNextOf(ref _moveNext, ref stateMachine));
        }
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        private UniTaskPromise<T> _promise;
        private Action _moveNext;

        public static AsyncUniTaskMethodBuilder<T> Create() => default;

        public UniTask<T> Task => new UniTask<T>(_promise ??= new UniTaskPromise<T>());

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
            _moveNext = stateMachine.MoveNext;
        }

        public void SetResult(T result)
        {
            (_promise ??= new UniTaskPromise<T>()).SetResult(result);
        }

        public void SetException(Exception exception)
        {
            (_promise ??= new UniTaskPromise<T>()).SetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            _promise ??= new UniTaskPromise<T>();
            awaiter.OnCompleted(Builder.MoveNextOf(ref _moveNext, ref stateMachine));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            _promise ??= new UniTaskPromise<T>();
            awaiter.UnsafeOnCompleted(Builder.MoveNextOf(ref _moveNext, ref stateMachine));
        }
    }

    internal static class Builder
    {
        /// <summary>Boxes the state machine once (at its first real await) and hands out its MoveNext.</summary>
        internal static Action MoveNextOf<TStateMachine>(ref Action moveNext, ref TStateMachine stateMachine)
            where TStateMachine : IAsyncStateMachine
        {
            if (moveNext == null)
            {
                IAsyncStateMachine boxed = stateMachine;
                boxed.SetStateMachine(boxed);
                moveNext = boxed.MoveNext;
            }
            return moveNext;
        }
    }
}
