/*
 * Composite node that collects the actions of every connected dynamic output, in port order, into
 * one QFramework container.
 */
using System;
using System.Collections.Generic;
using VallezaFramework;
using QFramework;
using XNode;

namespace Visualization
{
	/// <summary>
	///     动作可执行节点（Action）
	/// </summary>
	[CreateNodeMenu("动作/复合动作")]
	public class ComplexActionNode : BaseActionNode
	{
		public ExecuteType executeType;

		[Output(dynamicPortList = true, connectionType = ConnectionType.Override)]
		public List<ActionPort> Actions;

		public override string NodeName => "复合动作";

		protected override IAction GetAction()
		{
			// Order runs the children one after another in a Sequence; every other ExecuteType
			// runs them together in a Parallel.
			var seq = executeType != ExecuteType.Order ? ActionKit.Parallel() : ActionKit.Sequence();

			foreach (var dynamicOutput in DynamicOutputs)
			{
				if (dynamicOutput.IsConnected)
				{
					var action = (dynamicOutput.Connection.node as BaseActionNode)?.Action;
					seq.Append(action);
				}
			}

			return seq;
		}
	}
}
