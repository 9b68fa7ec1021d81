/*
 * Checks whether a named state in a named state machine currently has a given ExecuteStatus.
 * OnStart fetches the state once from VisualizationManager, and OnCondition compares its Status on
 * every call, so status changes are seen without another lookup.
 */
using QFramework;
using UnityEngine;

namespace Visualization {
	public class StateJudgeCondition : BaseCondition {
		private static SimpleObjectPool<StateJudgeCondition> _simpleObjectPool =
			new SimpleObjectPool<StateJudgeCondition>(() => { return new StateJudgeCondition(); }, null, 3);

		private string FsmName { get; set; }

		private string StateName { get; set; }

		private ExecuteStatus ExecuteStatus { get; set; }

		private StateMachine StateMachine { get; set; }


		public static StateJudgeCondition Allocate(string fsmName, string stateName, ExecuteStatus executeStatus) {
			var condition = _simpleObjectPool.Allocate();
			condition.FsmName = fsmName;
			condition.StateName = stateName;
			condition.ExecuteStatus = executeStatus;
			return condition;
		}

		/// <summary>
		/// The as cast yields null when the result is not a StateMachine, and OnCondition then
		/// returns false.
		/// </summary>
		protected override void OnStart() { StateMachine = VisualizationManager.Instance.GetState(FsmName, StateName) as StateMachine; }

		protected override bool OnCondition() {
			if (StateMachine == null) { return false; }

			// The comparison is exact equality, so it matches one status value only.
			return StateMachine.Status == ExecuteStatus;
		}
	}
}
