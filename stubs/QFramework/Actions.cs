// Replacement for QFramework's ActionKit actions (sequence, parallel, repeat, delay, callback, condition, DOTween), written from the project's calls.
using System;
using System.Collections.Generic;
using DG.Tweening;

namespace QFramework
{
    /// <summary>Shared bookkeeping of the built-in actions.</summary>
    public abstract class ActionBase : IAction
    {
        protected ActionBase()
        {
            ActionID = ActionKit.ID_GENERATOR++;
        }

        public ulong ActionID { get; set; }
        public ActionStatus Status { get; set; }
        public bool Paused { get; set; }
        public bool Deinited { get; set; }

        public virtual void OnStart()
        {
        }

        public virtual void OnExecute(float dt)
        {
        }

        public virtual void OnFinish()
        {
        }

        public virtual void Reset()
        {
            Status = ActionStatus.NotStart;
            Paused = false;
        }

        public virtual void Deinit()
        {
            Deinited = true;
        }
    }

    internal class SequenceAction : ActionBase, ISequence
    {
        protected readonly List<IAction> Actions = new List<IAction>();
        private int _index;

        public ISequence Append(IAction action)
        {
            if (action != null) Actions.Add(action);
            return this;
        }

        public override void OnExecute(float dt)
        {
            while (_index < Actions.Count)
            {
                if (!Actions[_index].Execute(dt)) return;
                _index++;
                dt = 0f; // the next action starts in this frame; no time has passed for it yet
            }
            this.Finish();
        }

        public override void Reset()
        {
            base.Reset();
            _index = 0;
            foreach (var action in Actions) action.Reset();
        }

        public override void Deinit()
        {
            base.Deinit();
            foreach (var action in Actions) action.Deinit();
        }
    }

    internal class ParallelAction : SequenceAction
    {
        public override void OnExecute(float dt)
        {
            var allFinished = true;
            foreach (var action in Actions.ToArray())
            {
                if (!action.Execute(dt)) allFinished = false;
            }
            if (allFinished) this.Finish();
        }
    }

    internal class RepeatAction : ActionBase, ISequence
    {
        private readonly SequenceAction _sequence = new SequenceAction();
        private readonly int _repeatCount;
        private int _doneCount;

        public RepeatAction(int repeatCount)
        {
            _repeatCount = repeatCount;
        }

        public ISequence Append(IAction action)
        {
            _sequence.Append(action);
            return this;
        }

        public override void OnExecute(float dt)
        {
            if (_repeatCount == 0)
            {
                this.Finish();
                return;
            }
            if (!_sequence.Execute(dt)) return;
            _doneCount++;
            if (_repeatCount > 0 && _doneCount >= _repeatCount)
                this.Finish();
            else
                _sequence.Reset(); // the next round starts next frame
        }

        public override void Reset()
        {
            base.Reset();
            _doneCount = 0;
            _sequence.Reset();
        }

        public override void Deinit()
        {
            base.Deinit();
            _sequence.Deinit();
        }
    }

    internal class DelayAction : ActionBase
    {
        private readonly float _seconds;
        private readonly Action _onDelayFinish;
        private float _elapsed;

        public DelayAction(float seconds, Action onDelayFinish)
        {
            _seconds = seconds;
            _onDelayFinish = onDelayFinish;
        }

        public override void OnExecute(float dt)
        {
            _elapsed += dt;
            if (_elapsed < _seconds - 1e-5f) return;
            _onDelayFinish?.Invoke();
            this.Finish();
        }

        public override void Reset()
        {
            base.Reset();
            _elapsed = 0f;
        }
    }

    internal class CallbackAction : ActionBase
    {
        private readonly Action _callback;

        public CallbackAction(Action callback)
        {
            _callback = callback;
        }

        public override void OnExecute(float dt)
        {
            _callback?.Invoke();
            this.Finish();
        }
    }

    /// <summary>Finishes in the first frame its condition is true.</summary>
    public class Condition : ActionBase
    {
        private Func<bool> _condition;

        /// <summary>
        /// Here Allocate builds a new Condition on each call and Deinit only sets a flag, whereas
        /// QFramework takes its actions from an object pool and returns them to it.
        /// </summary>
        public static Condition Allocate(Func<bool> condition)
        {
            return new Condition { _condition = condition };
        }

        public override void OnExecute(float dt)
        {
            if (_condition == null || _condition()) this.Finish();
        }
    }

    /// <summary>Creates its tween when it starts; finishes when the tween is complete (or killed).</summary>
    public class DOTweenAction : ActionBase
    {
        private Func<Tween> _tweenFactory;
        private Tween _tween;

        public static DOTweenAction Allocate(Func<Tween> tweenFactory)
        {
            return new DOTweenAction { _tweenFactory = tweenFactory };
        }

        public override void OnStart()
        {
            _tween = _tweenFactory?.Invoke();
        }

        public override void OnExecute(float dt)
        {
            if (_tween == null || _tween.IsComplete() || !_tween.IsActive()) this.Finish();
        }

        public override void Reset()
        {
            base.Reset();
            _tween = null;
        }
    }
}
