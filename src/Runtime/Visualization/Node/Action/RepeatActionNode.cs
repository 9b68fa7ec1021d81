/*
 * Wraps the actions of every connected dynamic output, in port order, in one QFramework Repeat
 * container.
 */
using System;
using System.Collections.Generic;
using VallezaFramework;
using QFramework;
using XNode;

namespace Visualization
{
	/// <summary>
	///     重复动作
	/// </summary>
	[CreateNodeMenu("动作/重复动作")]
	public class RepeatActionNode : BaseActionNode
	{
		public RepeatTime repeatTime;

		public int repeatCount = 1;

		[Output(dynamicPortList = true, connectionType = ConnectionType.Override)]
		public List<ActionPort> Actions;

		public override string NodeName => "重复动作";

		protected override IAction GetAction()
		{
			// OnlyRepeatCount uses repeatCount. Any other RepeatTime passes -1, which ActionKit
			// treats as repeating without end.
			var seq = ActionKit.Repeat(repeatTime == RepeatTime.OnlyRepeatCount ? repeatCount : -1);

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
