/*
 * Common base for action nodes in an xNode graph: each node has one input port and builds its
 * QFramework action on demand.
 */
using System;
using DG.Tweening;
using QFramework;
using TMPro;
using UnityEngine;
using XNode;
using EaseType = DG.Tweening.Ease;

namespace Visualization
{
	/// <summary>
	///     基础动作节点
	/// </summary>
	public abstract class BaseActionNode : Node, IBelongToVisualization
	{
		[Input]
		public ActionPort ActionPort;

		public abstract string NodeName { get; }

		protected abstract IAction GetAction();

		/// <summary>
		/// Each read calls GetAction again, so callers get a newly built action every time rather
		/// than a cached one.
		/// </summary>
		public IAction Action => GetAction();

		public override object GetValue(NodePort port)
		{
			if (port.fieldName == "ActionPort")
				return ActionPort;

			return null;
		}

		public override void OnCreateConnection(NodePort from, NodePort to)
		{
			base.OnCreateConnection(from, to);

			// A connection between ports of different value types is removed right after it is
			// made, so only matching port types stay linked.
			if (from.ValueType != to.ValueType)
			{
				from.Disconnect(to);
			}
		}
	}
}
