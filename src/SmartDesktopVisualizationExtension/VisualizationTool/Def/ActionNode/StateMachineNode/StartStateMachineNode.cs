/*
 * Graph node for the first state of a machine. It has no incoming state link and no condition
 * ports, marks its StateMachine as the first state, and enters only while its Status is NotStart.
 */
using System.Collections.Generic;
using UnityEngine;
using XNode;

namespace Visualization
{
    [CreateNodeMenu("状态机/开始状态机")]
    public class StartStateMachineNode : BaseStateMachineNode
    {
        [TextArea(5, 10)] public string Message;
        public override string NodeName => "开始状态机";

        [SerializeField] private string fsmName;
        public override string FsmName => fsmName;

        [SerializeField] private string stateName;
        public override string StateName => stateName;

        private bool FsmNameEmptyError => string.IsNullOrEmpty(fsmName);

        [Output]
        public StateMachinePort NextStateMachine;

        public ExecuteType enterExecuteType;

        public override ExecuteType EnterExecuteType => enterExecuteType;

        [Output(connectionType = ConnectionType.Override, dynamicPortList = true)] public List<ActionPort> enterActions;


        [Output(connectionType = ConnectionType.Override, dynamicPortList = true)] public List<ActionPort> updateActions;

        public ExecuteType exitExecuteType;

        public override ExecuteType ExitExecuteType => exitExecuteType;

        [Output(connectionType = ConnectionType.Override, dynamicPortList = true)] public List<ActionPort> exitActions;

        protected override List<ActionPort> EnterActions => enterActions;

        protected override List<ActionPort> UpdateActions => updateActions;

        protected override List<ActionPort> ExitActions => exitActions;

        protected override void Init()
        {
            base.Init();
            // Set after base.Init, so the state machine is already named; StateMachine exposes
            // this flag as IsStartState.
            CurrentStateMachine.IsFirstState = true;
        }

        protected override bool OnCondition()
        {
            // True until the enter sequence sets Started, so the start state runs once until Reset
            // or Clear restores NotStart.
            return CurrentStateMachine.Status == ExecuteStatus.NotStart;
        }
    }
}
