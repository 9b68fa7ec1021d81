/*
 * Base for conditions that may need several polls: Execute drives a NotStart, Started, Finished
 * state machine and evaluates OnCondition only once the state is Finished.
 */
using System;

namespace Visualization
{
    public abstract class BaseCondition
    {
        protected abstract bool OnCondition();
        protected virtual bool TakeNot => false;
        protected virtual ExecuteStatus Status { get; set; }

        public Func<bool> Condition => Execute;

        /// <summary>
        /// OnStart runs once, then OnExecute. With the default OnExecute, the condition finishes on
        /// the very first poll.
        /// </summary>
        private void Start()
        {
            OnStart();
            Status = ExecuteStatus.Started;
            OnExecute();
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnExecute()
        {
            Status = ExecuteStatus.Finished;
        }

        protected virtual void OnFinish()
        {
        }

        protected virtual bool Execute()
        {
            // While Started, each poll calls OnExecute again and returns false until a subclass
            // sets Finished. Once Finished, every later call runs OnFinish again and re-evaluates,
            // with TakeNot inverting the result, until Reset returns the state to NotStart.
            switch (Status)
            {
                case ExecuteStatus.NotStart:
                    Start();
                    if (Status == ExecuteStatus.Finished)
                    {
                        OnFinish();
                        return TakeNot ? !OnCondition() : OnCondition();
                    }

                    break;
                case ExecuteStatus.Started:
                    OnExecute();
                    if (Status == ExecuteStatus.Finished)
                    {
                        OnFinish();
                        return TakeNot ? !OnCondition() : OnCondition();
                    }

                    break;
                case ExecuteStatus.Finished:
                    OnFinish();
                    return TakeNot ? !OnCondition() : OnCondition();
            }

            return false;
        }

        protected virtual void Reset()
        {
            Status = ExecuteStatus.NotStart;
        }
    }
}
