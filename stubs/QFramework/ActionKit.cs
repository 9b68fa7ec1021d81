// Replacement for QFramework's ActionKit (IAction, ActionStatus, ISequence, ActionKit), written from the project's calls.
using System;

namespace QFramework
{
    public enum ActionStatus
    {
        NotStart,
        Started,
        Finished
    }

    /// <summary>
    /// A unit of work run frame by frame: OnStart once, then OnExecute(dt) every frame while Started, OnFinish once.
    /// </summary>
    public interface IAction
    {
        ulong ActionID { get; set; }
        ActionStatus Status { get; set; }
        bool Paused { get; set; }
        bool Deinited { get; set; }
        void OnStart();
        void OnExecute(float dt);
        void OnFinish();
        void Reset();
        void Deinit();
    }

    public interface ISequence : IAction
    {
        ISequence Append(IAction action);
    }

    public static class ActionKit
    {
        public static ulong ID_GENERATOR = 0;

        /// <summary>Raised once per engine frame.</summary>
        public static EasyEvent OnUpdate => ActionRunner.OnUpdate;

        /// <summary>Runs the appended actions one after another.</summary>
        public static ISequence Sequence() => new SequenceAction();

        /// <summary>Runs the appended actions all at once; finished when all are finished.</summary>
        public static ISequence Parallel() => new ParallelAction();

        /// <summary>Runs the appended actions as a sequence <paramref name="repeatCount"/> times (negative: forever).</summary>
        public static ISequence Repeat(int repeatCount = -1) => new RepeatAction(repeatCount);

        public static IAction Delay(float seconds, Action onDelayFinish) => new DelayAction(seconds, onDelayFinish);

        public static IAction Callback(Action callback) => new CallbackAction(callback);
    }
}
