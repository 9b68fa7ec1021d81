/*
 * Graph node that reads a mouse button straight from Unity's Input on each evaluation, with no
 * pooled condition object behind it.
 */
using System;
using QFramework;
using QFrameworkExtension;
using UnityEngine;
using UnityEngine.EventSystems;
using XNode;

namespace Visualization {
	[Node.CreateNodeMenu("条件/鼠标点击")]
	public class MouseClickConditionNode : BaseConditionNode {
		public PressType pressType;
		public MouseType mouseType;

		public override string NodeName => "鼠标点击";

		protected override bool OnCondition() {
			// Click is true only on the frame the button goes down, Pressing is true on every
			// frame it is held, and Up is true on the frame it is released. Any MouseType other
			// than LeftButton maps to button 1, the right button.
			switch (pressType) {
				case PressType.Click:
					return Input.GetMouseButtonDown(mouseType == MouseType.LeftButton ? 0 : 1);
				case PressType.Pressing:
					return Input.GetMouseButton(mouseType == MouseType.LeftButton ? 0 : 1);
				case PressType.Up:
					return Input.GetMouseButtonUp(mouseType == MouseType.LeftButton ? 0 : 1);
				default:
					// A PressType value outside the three handled cases throws.
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
