/*
 * Pooled condition that gates a state's entry: every requirement delegate must hold, and then the
 * other delegates are combined by ConditionType. Allocate takes an instance from a pool, stores
 * the given lists by reference and calls Reset before returning it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QFramework;

namespace Visualization
{
    public class StateMachineCondition : BaseCondition
    {
        private ConditionType _conditionType;

        public static StateMachineCondition Allocate(
            ConditionType conditionType,
            List<Func<bool>> requirementConditions = null,
            List<Func<bool>> otherConditions = null
        )
        {
            var result = SimpleObjectPool.Allocate();

            result._conditionType = conditionType;
            result._requirementConditions = requirementConditions;
            result._otherConditions = otherConditions;

            result.Reset();

            return result;
        }

        private List<Func<bool>> _requirementConditions = new List<Func<bool>>();

        private bool RequirementCondition()
        {
            // A null or empty requirement list counts as met. For example, requirement results of
            // true for NotStart and false for the previous state's Finished give false.
            if (_requirementConditions is { Count: 0 }) return true;
            
            if (_requirementConditions == null) return true;
            
            return _requirementConditions.All(req => req());
        }

        private List<Func<bool>> _otherConditions = new List<Func<bool>>();

        private bool OtherCondition()
        {
            if (_otherConditions == null || _otherConditions.Count == 0)
            {
                return true;
            }
            // All needs every delegate to be true and Or needs at least one; any other
            // ConditionType passes. With Or and results false and true, this returns true.
            switch (_conditionType)
            {
                case ConditionType.All:
                    return _otherConditions.All(cond => cond());
                case ConditionType.Or:
                    return _otherConditions.Any(cond => cond());
                default:
                    return true;
            }
        }

        protected override bool OnCondition()
        {
            // Short-circuits, so the other conditions are not evaluated while a requirement fails.
            return RequirementCondition() && OtherCondition();
        }

        private static readonly SimpleObjectPool<StateMachineCondition> SimpleObjectPool
            = new SimpleObjectPool<StateMachineCondition>(
                () => new StateMachineCondition(),
                null,
                10
            );
    }
}
