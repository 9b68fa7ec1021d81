/*
 * Combines the condition nodes connected to its dynamic outputs into one boolean check and hands
 * it to a Condition action. The check is put together once in Init, so the set of conditions is
 * fixed then. Each condition is still evaluated again whenever the check runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallezaFramework;
using QFramework;
using XNode;

namespace Visualization
{
	/// <summary>
	///     条件动作（用于根据值作出不同的行为）
	/// </summary>
	[CreateNodeMenu("动作/条件动作")]
	public class ConditionActionNode : BaseActionNode
	{
		public ConditionType ConditionType;

		[Output(dynamicPortList = true, connectionType = ConnectionType.Override)]
		public List<ConditionPort> Conditions;



		private Func<bool> _conditionResult;

		public override string NodeName => "条件动作";

		protected override void Init()
		{
			base.Init();

			var conditions = new List<Func<bool>>();
			foreach (var dynamicOutput in DynamicOutputs)
			{
				if (dynamicOutput.fieldName.Contains("Conditions") && dynamicOutput.IsConnected)
				{
					var condition = (dynamicOutput.Connection.node as BaseConditionNode)!.Condition;
					conditions.Add(condition);
				}
			}

			// With no connected conditions the check is always true.
			if (conditions.Count == 0)
			{
				_conditionResult = (() => true);
				return;
			}

			// All needs every condition true and Or needs at least one. Both stop at the first
			// deciding result, as LINQ All and Any do.
			_conditionResult = ConditionType switch
			{
				ConditionType.All => (() => conditions.All(con => con.Invoke())),
				ConditionType.Or  => (() => conditions.Any(con => con.Invoke())),
				_                 => (() => true)
			};
		}

		protected override IAction GetAction()
		{
			return Condition.Allocate(_conditionResult);
		}
	}
}
