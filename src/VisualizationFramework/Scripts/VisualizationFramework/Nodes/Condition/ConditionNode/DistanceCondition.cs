/*
 * Pooled distance test between an object found by path and one of three targets: another object, a
 * fixed world position, or a fixed local position. Allocate fills a pooled instance. On the first
 * poll, BaseCondition's state machine calls OnStart to resolve the objects. OnCondition then
 * compares the measured distance with DistanceValue using the chosen relational operator.
 */
using QFramework;
using QFrameworkExtension;
using UnityEngine;

namespace Visualization
{
    public class DistanceCondition : BaseCondition
    {
        /// <summary>
        /// The pool is built with a plain factory, no reset callback, and an initial size of 10.
        /// </summary>
        private static readonly SimpleObjectPool<DistanceCondition> SimpleObjectPool =
            new SimpleObjectPool<DistanceCondition>(() => new DistanceCondition(), null, 10);

        /// <summary>
        /// TakeNot comes from the Allocate argument, so BaseCondition inverts the comparison when
        /// it is set.
        /// </summary>
        protected override bool TakeNot => IsTakeNot;
        private bool IsTakeNot { get; set; }
        private string GameObjectPath { get; set; }
        private DistanceType DistanceType { get; set; }
        private Vector3 TargetWorldPosition { get; set; }
        private Vector3 TargetLocalPosition { get; set; }
        private string TargetPath { get; set; }
        private RelationalOperatorType RelationalOperatorType { get; set; }
        private float DistanceValue { get; set; }
        private GameObject Origin { get; set; }
        private GameObject Target { get; set; }

        public static DistanceCondition Allocate(bool takeNot, string gameObjectPath, DistanceType distanceType,
            Vector3 targetWorldPosition, Vector3 targetLocalPosition, string targetPath,
            RelationalOperatorType relationalOperatorType, float distanceValue)
        {
            var condition = SimpleObjectPool.Allocate();
            condition.IsTakeNot = takeNot;
            condition.GameObjectPath = gameObjectPath;
            condition.DistanceType = distanceType;
            condition.TargetWorldPosition = targetWorldPosition;
            condition.TargetLocalPosition = targetLocalPosition;
            condition.TargetPath = targetPath;
            condition.RelationalOperatorType = relationalOperatorType;
            condition.DistanceValue = distanceValue;
            return condition;
        }

        protected override void OnStart()
        {
            // Objects are resolved once per start rather than on every poll, so OnCondition reuses
            // them.
            Origin = GameObjectFinder.FindObjectByFullPath(GameObjectPath, true);

            if (Origin == null)
            {
                return;
            }

            // A target object is only searched for in Obj mode. The position modes compare against
            // stored vectors.
            if (DistanceType == DistanceType.Obj)
            {
                Target = GameObjectFinder.FindObjectByFullPath(TargetPath, true);
            }
        }

        #region 函数

        private bool IsDistanceSatisfy(RelationalOperatorType relationalOperatorType, Vector3 a, Vector3 b)
        {
            // Equal and NotEqual use Mathf.Approximately because exact float equality would rarely
            // hold. For example, points (0,0,0) and (3,4,0) are 5 apart, which passes LessThan 6
            // and fails GreaterThan 6.
            float distance = Vector3.Distance(a, b);

            return relationalOperatorType switch
            {
                RelationalOperatorType.Equal => Mathf.Approximately(distance, DistanceValue),
                RelationalOperatorType.NotEqual => !Mathf.Approximately(distance, DistanceValue),
                RelationalOperatorType.GreaterThan => distance > DistanceValue,
                RelationalOperatorType.GreaterThanOrEqual => distance >= DistanceValue,
                RelationalOperatorType.LessThan => distance < DistanceValue,
                RelationalOperatorType.LessThanOrEqual => distance <= DistanceValue,
                _ => false
            };
        }

        #endregion

        #region 距离判断

        protected override bool OnCondition()
        {
            // A missing origin, or a missing target in Obj mode, makes the test false before
            // TakeNot is applied, so an inverted test then returns true.
            if (Origin == null)
            {
                return false;
            }

            if (DistanceType == DistanceType.Obj && Target == null)
            {
                return false;
            }

            // LocalPosition compares localPosition values, which are relative to the origin's
            // parent.
            return DistanceType switch
            {
                DistanceType.Obj => IsDistanceSatisfy(RelationalOperatorType, Origin.transform.position,
                    Target.transform.position),
                DistanceType.WorldPosition => IsDistanceSatisfy(RelationalOperatorType, Origin.transform.position,
                    TargetWorldPosition),
                DistanceType.LocalPosition => IsDistanceSatisfy(RelationalOperatorType, Origin.transform.localPosition,
                    TargetLocalPosition),
                _ => false
            };
        }

        #endregion
    }
}
