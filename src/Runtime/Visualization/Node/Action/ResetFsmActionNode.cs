/*
 * Two callback nodes that pass a reset request to VisualizationManager when they run. One resets a
 * whole FSM by name; the other resets one named state machine within an FSM.
 */
using QFramework;
using XNode;

namespace Visualization
{
	/// <summary>
	///     重置指定Fsm
	/// </summary>
	[CreateNodeMenu("动作/重置指定Fsm")]
	public class ResetFsmActionNode : BaseActionNode
	{
		public string fsmName;

		public override string NodeName => "重置指定Fsm";

		protected override IAction GetAction()
		{
			return ActionKit.Callback(() =>
			                          {
				                          VisualizationManager.Instance.ResetFsm(fsmName);
			                          });
		}
	}

	/// <summary>
	///     重置指定状态机
	/// </summary>
	[CreateNodeMenu("动作/重置指定状态机")]
	public class ResetStateActionNode : BaseActionNode
	{
		public string fsmName;
		public string stateName;

		public override string NodeName => "重置指定状态机";

		protected override IAction GetAction()
		{
			return ActionKit.Callback(() =>
			                          {
				                          // Both names are passed on unchanged; lookup and the
				                          // handling of unknown names happen in
				                          // VisualizationManager.
				                          VisualizationManager.Instance.ResetStateMachine(fsmName, stateName);
			                          });
		}
	}
}
