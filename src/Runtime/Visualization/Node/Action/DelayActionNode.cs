/*
 * Action that waits DelayTime seconds and does nothing else; its Init is left empty.
 */
using QFramework;
using XNode;

namespace Visualization
{
	/// <summary>
	///     延时库动作可执行节点（Action）
	/// </summary>
	[CreateNodeMenu("动作/延迟动作")]
	public class DelayActionNode : BaseActionNode
	{
		public float DelayTime;

		public override string NodeName => "延迟动作";

		protected override IAction GetAction()
		{
			return ActionKit.Delay(DelayTime, () => { });
		}

		protected override void Init() { }
	}
}
