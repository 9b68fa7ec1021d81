/*
 * Single switch branch: SwitchActionNode asks it for a condition and an action through its two
 * output ports.
 */
using QFramework;
using XNode;

namespace Visualization
{
    [CreateNodeMenu("动作/转换器")]
    public class SwitchNode : Node,IBelongToVisualization
    {
        [Input]
        public SwitchPort SwitchPort;

        [Output(ShowBackingValue.Never, ConnectionType.Override)]
        public ConditionPort ConditionPort;

        [Output(ShowBackingValue.Never, ConnectionType.Override)]
        public ActionPort ActionPort;
        
        /// <summary>
        /// Uses the first connected condition port and resets that node before evaluating it, so
        /// each test starts fresh. With nothing connected the branch counts as true, so a branch
        /// without a condition acts as a default.
        /// </summary>
        public bool Condition()
        {
            foreach (NodePort output in Outputs)
            {
                if (output.fieldName.Contains(nameof(ConditionPort)) && output.IsConnected)
                {
                    BaseConditionNode node = output.Connection.node.As<BaseConditionNode>();
                    node.Reset();
                    return node.Condition();
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the connected action node's Action, or null when the action port is free.
        /// </summary>
        public IAction GetAction()
        {
            foreach (NodePort output in Outputs)
            {
                if (output.fieldName.Contains(nameof(ActionPort)) && output.IsConnected)
                {
                    BaseActionNode node = output.Connection.node.As<BaseActionNode>();

                    return node.Action;
                }
            }

            return null;
        }

        protected override void Init()
        {
            name = "转换器";
        }
    }
}
