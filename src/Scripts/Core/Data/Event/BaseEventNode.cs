/*
 * Abstract base for event graph nodes. Each subclass supplies a display name and a RegisterEvent
 * method, and reading any output port through GetValue yields null.
 */
using UnityEngine;
using XNode;

namespace Visualization {
	public abstract class BaseEventNode : Node, IBelongToVisualization {
		public abstract string NodeName { get; }
		public abstract void RegisterEvent();
		protected virtual TargetType TargetType { get; }

		protected override void Init() { base.Init(); }

		/// <summary>
		/// Always returns null, whichever port is asked.
		/// </summary>
		public override object GetValue(NodePort port) { return null; }
	}
}
