/*
 * Action node that merges every action wired to its Actions ports into one ActionKit group, run in
 * order for MySequence and in parallel otherwise.
 */
using System.Collections.Generic;
using QFramework;
using UnityEngine;
using Visualization;
using XNode;

namespace SmartDesktopVisualizationExtension
{
    [CreateNodeMenu("自定义/动作/复合动作")]
    public class CustomComplexActionNode : BaseActionNode
    {
        public ExecuteType executeType;
        public string id;
        public string describe;
        [Output(connectionType = ConnectionType.Override, dynamicPortList = true)] public List<ActionPort> Actions;

        public override string NodeName => "复合动作";

        protected override IAction GetAction()
        {
            var sequence = executeType == ExecuteType.MySequence ? ActionKit.Sequence() : ActionKit.Parallel();
            foreach (var dynamicOutput in DynamicOutputs)
            {
                // No field-name filter is applied, so any connected dynamic output counts; each
                // must lead to a BaseActionNode and is appended in port order.
                if (dynamicOutput.IsConnected)
                {
                    var action = dynamicOutput.Connection.node.As<BaseActionNode>().Action;
                    sequence.Append(action);
                }
            }

            return sequence;
        }
    }
}
