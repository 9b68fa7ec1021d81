/*
 * Base graph node for conditions; it exposes a Condition delegate that evaluates OnCondition and
 * inverts the result when TakeNot is true.
 */
using System;
using XNode;

namespace Visualization
{
    public abstract class BaseConditionNode : Node,IBelongToVisualization
    {
        [Input]
        public ConditionPort ConditionPort;
        public abstract string NodeName { get; }
        protected abstract bool OnCondition();
        protected virtual bool TakeNot => false;
        public Func<bool> Condition => () => TakeNot ? !OnCondition() : OnCondition();
        public virtual void Reset() { }

        public override object GetValue(NodePort port)
        {
            if (port.fieldName == nameof(ConditionPort))
            {
                return ConditionPort;
            }

            return null;
        }

        public override void OnCreateConnection(NodePort from, NodePort to)
        {
            base.OnCreateConnection(from, to);
            // A connection between ports of different value types is removed right after it is
            // created, so a condition input only links to ConditionPort outputs.
            if (from.ValueType != to.ValueType)
            {
                from.Disconnect(to);
            }
        }
    }
}
