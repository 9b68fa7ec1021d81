/*
 * Callback action that writes Message to the log, at the level chosen by WarningType, when the
 * action runs.
 */
using System;
using QFramework;
using UnityEngine;
using XNode;

namespace Visualization
{
	/// <summary>
	///     日志输出动作可执行节点（Action）
	/// </summary>
	[CreateNodeMenu("动作/日志输出")]
	public class LogInfoActionNode : BaseActionNode
	{
		public WarningType WarningType;

		[TextArea(5, 10)]
		public string Message;

		public override string NodeName => "日志输出";

		protected override IAction GetAction()
		{
			return ActionKit.Callback(() =>
			{
				switch (WarningType)
				{
					case WarningType.Normal:
						Message.LogInfo();
						break;
					case WarningType.Warning:
						Message.LogWarning();
						break;
					case WarningType.Error:
						Message.LogError();
						break;
					default:
						// Thrown only when the callback runs with a WarningType other than Normal,
						// Warning or Error.
						throw new ArgumentOutOfRangeException();
				}
			});
		}
	}
}
