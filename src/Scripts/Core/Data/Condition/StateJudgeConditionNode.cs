/*
 * Graph node holding an FSM name, a state name and an expected status. It creates a
 * StateJudgeCondition from them on first evaluation and reuses it until Reset.
 */
using UnityEngine;
using XNode;

namespace Visualization {
	[Node.CreateNodeMenu("条件/状态机状态判断")]
	public class StateJudgeConditionNode : BaseConditionNode {
		public string fsmName;
		public string stateName;
		public ExecuteStatus executeStatus;
		
		private StateJudgeCondition _stateJudgeCondition;

		public override string NodeName => "状态机状态判断";

		protected override bool OnCondition() {
			if (_stateJudgeCondition == null) {
				_stateJudgeCondition = StateJudgeCondition.Allocate(fsmName, stateName, executeStatus);
			}

			// Every later evaluation is forwarded to the cached condition.
			return _stateJudgeCondition.Condition();
		}

		/// <summary>
		/// The next evaluation after this allocates a new condition from the current fields.
		/// </summary>
		public override void Reset() { _stateJudgeCondition = null; }
		
	}
}
