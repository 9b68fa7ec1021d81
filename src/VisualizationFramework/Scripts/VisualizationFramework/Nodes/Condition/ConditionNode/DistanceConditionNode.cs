/*
 * Graph node wrapper around DistanceCondition: its fields are copied into a pooled
 * DistanceCondition the first time it is evaluated after a reset.
 */
using QFrameworkExtension;
using UnityEngine;
using XNode;

namespace Visualization
{
    [CreateNodeMenu("条件/距离判断")]
    public class DistanceConditionNode : BaseConditionNode
    {
        private DistanceCondition _distanceCondition;
        public override string NodeName => "距离判断";

        public bool takeNot;
        public string gameObjectPath;
        public DistanceType distanceType;
        public Vector3 targetWorldPosition;
        public Vector3 targetLocalPosition;
        public string targetPath;
        public RelationalOperatorType relationalOperatorType;
        public float distanceValue;

        /// <summary>
        /// Each Get helper fills one field from GlobalKit's view of the current object.
        /// </summary>
        private void GetObjectPath()
        {
            gameObjectPath = GlobalKit.GetCurrentGameObjectPath(gameObjectPath);
        }

        private void GetWorldPosition()
        {
            targetWorldPosition = GlobalKit.GetCurrentGameObjectWorldPosition();
        }

        private void GetLocalPosition()
        {
            targetLocalPosition = GlobalKit.GetCurrentGameObjectLocalPosition();
        }

        private void GetTargetObjectPath()
        {
            targetPath = GlobalKit.GetCurrentGameObjectPath(targetPath);
        }

        protected override bool OnCondition()
        {
            // The instance is kept across calls so the inner condition's state machine and
            // resolved objects persist. Settings changed after allocation are ignored until Reset.
            _distanceCondition ??= DistanceCondition.Allocate(takeNot, gameObjectPath, distanceType, targetWorldPosition,
                targetLocalPosition, targetPath, relationalOperatorType, distanceValue);
            return _distanceCondition.Condition();
        }

        public override void Reset()
        {
            // Drops the instance so the next evaluation allocates a new one from the current
            // fields. SwitchNode calls Reset before every evaluation.
            _distanceCondition = null;
        }
    }
}
