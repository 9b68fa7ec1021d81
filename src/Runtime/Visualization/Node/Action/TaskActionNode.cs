/*
 * Starts or stops a named task in UniTaskFrameComponent. With isStart set, GetAction registers the
 * task and returns an empty sequence, and the task's callback later appends the actions of the
 * connected outputs to that sequence. With isStart cleared, the node returns a callback that
 * removes the task by name.
 */
using System;
using System.Collections.Generic;
using VallezaFramework;
using QFramework;
using XNode;

namespace Visualization
{
	/// <summary>
	///     定时任务(Update)
	/// </summary>
	[CreateNodeMenu("自定义/task")]
	public class TaskActionNode : BaseActionNode
	{
		public string taskName;
		public bool   isStart;

		[Output(dynamicPortList = true, connectionType = ConnectionType.Override)]
		public List<ActionPort> Actions;

		public int repeatCount = 1;

		public override string NodeName => "task";

		protected override IAction GetAction()
		{
			if (isStart)
			{
				var seq = ActionKit.Sequence();
				// The task is added while GetAction runs, not when the returned sequence starts.
				// Requesting Action twice therefore registers the same task name twice.
				UniTaskFrameComponent.Instance.AddTask(taskName, 0, repeatCount, null, null,
				                                       () =>
				                                       {
					                                       foreach (var port in DynamicOutputs)
					                                       {
						                                       if (port.IsConnected)
						                                       {
							                                       var action = (port.Connection.node as BaseActionNode)
								                                       ?.Action;
							                                       seq.Append(action);
						                                       }
					                                       }
				                                       });
				return seq;
			}
			return ActionKit.Callback(() => { UniTaskFrameComponent.Instance.RemoveTask(taskName); });
		}
	}

	/// <summary>
	/// Empty marker type used as the value type of action ports. BaseActionNode drops links between
	/// ports whose types differ.
	/// </summary>
	[Serializable]
	public class ActionPort { }
}
