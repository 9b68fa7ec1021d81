/*
 * State object used by the graph nodes: QFramework's CustomState plus a name, an execution Status
 * and a first-state flag. Reset only restores Status to NotStart, while Clear also unsets all six
 * callbacks, so callbacks must be registered again afterwards.
 */
using QFramework;

namespace Visualization
{
    public class StateMachine : CustomState
    {
        public string Name { get; private set; }

        public ExecuteStatus Status { get; set; }

        public bool IsRunning => Status == ExecuteStatus.Started;

        internal bool IsFirstState = false;

        public bool IsStartState => IsFirstState;

        public StateMachine()
        {
        }

        public StateMachine(string name)
        {
            Name = name;
        }

        public void Reset()
        {
            Status = ExecuteStatus.NotStart;
        }

        public void Clear()
        {
            OnCondition(null);
            OnEnter(null);
            OnUpdate(null);
            OnFixedUpdate(null);
            OnGUI(null);
            OnExit(null);
            Status = ExecuteStatus.NotStart;
        }

        internal void SetName(string name)
        {
            Name = name;
        }
    }
}
