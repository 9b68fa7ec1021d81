/*
 * Composite condition that combines every condition node connected to its dynamic Conditions ports
 * with AND (All) or OR (Or).
 */
using System.Collections.Generic;
using System.Linq;
using QFramework;
using XNode;

namespace Visualization
{
    [CreateNodeMenu("条件/复合条件")]
    public class ComplexConditionNode : BaseConditionNode
    {
        public override string NodeName => "复合条件";
        public ConditionType ConditionType;

        [Output(ShowBackingValue.Never, ConnectionType.Override, dynamicPortList = true)]
        public List<ConditionPort> Conditions;

        /// <summary>
        /// Re-queried on each access, so it reflects the current connections.
        /// </summary>
        private List<BaseConditionNode> ConditionNodes => DynamicOutputs
            .Where(output => output.IsConnected && output.fieldName.Contains(nameof(Conditions)))
            .Select(output => output.Connection.node.As<BaseConditionNode>())
            .ToList();

        protected override bool OnCondition()
        {
            // With children true, false and true, All gives false and Or gives true. With no
            // children, All gives true and Or gives false. Any other type returns true.
            return ConditionType switch
            {
                ConditionType.All => ConditionNodes.All(con => con.Condition()),
                ConditionType.Or => ConditionNodes.Any(con => con.Condition()),
                _ => true
            };
        }

        public override void Reset()
        {
            base.Reset();
            // The reset cascades to every connected child.
            if (ConditionNodes.Count > 0)
            {
                foreach (BaseConditionNode conditionNode in ConditionNodes)
                {
                    conditionNode.Reset();
                }
            }
        }
    }
}
