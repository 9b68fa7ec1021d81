/*
 * Graph node for a state that can follow a previous state and wait on condition nodes. It has
 * enter, update and exit action lists but no fixed-update or GUI lists, so those sequences are
 * always empty. Init collects the requirement and extra conditions once. OnCondition combines them
 * through a pooled StateMachineCondition that is built on first use and dropped by Clear, so a
 * re-registration builds it again from the lists Init gathered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QFramework;
using UnityEngine;
using XNode;

namespace Visualization
{
    [CreateNodeMenu("状态机/简单状态机")]
    public class SimpleStateMachineNode : BaseStateMachineNode
    {
        private List<Func<bool>> _requirementConditions;
        private List<Func<bool>> _otherConditions;
        private StateMachineCondition _stateMachineCondition;
        [TextArea(5, 10)] public string Message;
        public override string NodeName => "简单状态机";
        [SerializeField] public string fsmName;

        public override string FsmName => fsmName;

        public bool ignoreLastStateMachine;

        [SerializeField] private string stateName;

        public override string StateName => stateName;

        [Input(ShowBackingValue.Unconnected, connectionType = ConnectionType.Override)]
        public StateMachinePort LastStateMachine;

        [Output]
        public StateMachinePort NextStateMachine;

        public ConditionType conditionType;

        public override ConditionType ConditionType => conditionType;

        [Output(connectionType = ConnectionType.Override, dynamicPortList = true)] public List<ConditionPort> Conditions;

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

        /// <summary>
        /// Recomputed on each read from the connected Conditions ports; each connected node is cast
        /// to BaseConditionNode.
        /// </summary>
        private List<BaseConditionNode> OtherConditionNodes => DynamicOutputs
            .Where(output => output.IsConnected && output.fieldName.Contains(nameof(Conditions)))
            .Select(output => output.Connection.node.As<BaseConditionNode>()).ToList();

        protected override void Init()
        {
            base.Init();
            _requirementConditions = new List<Func<bool>>();
            // With ignoreLastStateMachine set, both kinds of requirement are skipped and the list
            // stays empty, so the requirement check passes. The state's own NotStart check is then
            // not applied.
            if (!ignoreLastStateMachine)
            {
                // Blocks re-entry: once enter has set Status to Started or Finished, this fails
                // until Reset or Clear restores NotStart.
                _requirementConditions.Add(() => CurrentStateMachine.Status == ExecuteStatus.NotStart);
                foreach (var node in Inputs)
                {
                    if (!node.IsConnected) continue;
                    if (node.fieldName.Contains(nameof(LastStateMachine)))
                    {
                        var lastStateMachineNode = node.Connection.node.As<BaseStateMachineNode>();
                        var lastStateMachine = lastStateMachineNode.CurrentStateMachine;
                        // Captures the previous node's StateMachine, which that node's enter
                        // sequence marks Finished once its enter actions complete.
                        _requirementConditions.Add(() => lastStateMachine.Status == ExecuteStatus.Finished);
                    }
                }
            }

            // Delegates are captured here, so condition ports connected after Init are not seen
            // until Init runs again.
            _otherConditions = OtherConditionNodes.Select(node => node.Condition).ToList();
        }


        protected override bool OnCondition()
        {
            // Allocated lazily, so the first check after Clear builds a new condition from the
            // lists Init gathered.
            if (_stateMachineCondition == null)
                _stateMachineCondition = StateMachineCondition.Allocate(conditionType, _requirementConditions, _otherConditions);

            return _stateMachineCondition.Condition();
        }

        public override void Clear()
        {
            base.Clear();
            if (OtherConditionNodes.Count > 0)
            {
                foreach (var node in OtherConditionNodes)
                {
                    node.Reset();
                }
            }

            _stateMachineCondition = null;
        }
    }
}
