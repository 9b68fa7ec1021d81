/*
 * Multi-branch action node: it picks one action from the connected SwitchNodes by testing their
 * conditions in port order. The choice is made when GetAction is called, not when the returned
 * action later runs.
 */
using System;
using System.Collections.Generic;
using QFramework;
using XNode;

namespace Visualization
{
    [CreateNodeMenu("动作/选择动作")]
    public class SwitchActionNode : BaseActionNode
    {
        public override string NodeName => "选择动作";
        [Output(ShowBackingValue.Never, ConnectionType.Override, dynamicPortList = true)]
        public List<SwitchPort> switchPorts;

        protected override IAction GetAction()
        {
            // Every branch's action is fetched before any condition is tested.
            List<SwitchStruct> list = new List<SwitchStruct>();
            foreach (NodePort output in DynamicOutputs)
            {
                if (output.fieldName.Contains(nameof(switchPorts)) && output.IsConnected)
                {
                    SwitchNode switchNode = output.Connection.node.As<SwitchNode>();

                    SwitchStruct sw = new SwitchStruct()
                    {
                        Condition = switchNode.Condition,
                        Action = switchNode.GetAction()
                    };
                    list.Add(sw);
                }
            }

            foreach (var t in list)
            {
                if (t.Condition())
                {
                    return t.Action;
                }
            }

            // When no branch matched, or none is connected, an empty callback is returned instead
            // of null.
            return ActionKit.Callback(() => { });
        }
    }
}
