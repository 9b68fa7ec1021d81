/*
 * Editor graph node that exposes the look-at settings as serialized fields. It builds one
 * LookAtCondition from them on first evaluation and reuses it until Reset clears the reference.
 */
using System;
using QFramework;
using UnityEngine;
using XNode;

namespace Visualization {
    [Node.CreateNodeMenu("条件/看向判断")]
    public class LookAtConditionNode : BaseConditionNode {
        private LookAtCondition _lookAtCondition;

        public bool takeNot;

        // 在Unity Editor中显示滑块控件
        [Range(0, 360)] public float horizontalFov = 90;
        [Range(0, 360)] public float verticalFov = 60;

        public string gameObjectPath;

        public LookAtTargetType lookAtTargetType;

        public Vector3 targetPoint;

        public string targetPath;
        public override string NodeName => "看向判断";

        /// <summary>
        /// These helpers fill the path and point fields from GlobalKit's current selection, passing
        /// the existing path value in.
        /// </summary>
        private void GetObjectPath() { gameObjectPath = GlobalKit.GetCurrentGameObjectPath(gameObjectPath); }
        private void GetTargetPoint() { targetPoint = GlobalKit.GetCurrentGameObjectWorldPosition(); }
        private void GetTargetObjPath() { targetPath = GlobalKit.GetCurrentGameObjectPath(targetPath); }

        /// <summary>
        /// Allocation is lazy, so the condition captures the field values at first evaluation;
        /// later edits to the fields take effect only after Reset.
        /// </summary>
        protected override bool OnCondition() {
            if (_lookAtCondition == null) {
                _lookAtCondition = LookAtCondition.Allocate(gameObjectPath, lookAtTargetType, targetPoint, targetPath,
                    horizontalFov, verticalFov, takeNot);
            }

            return _lookAtCondition.Condition();
        }


        /// <summary>
        /// Drops the cached condition so the next OnCondition allocates a new one from the current
        /// fields; this method does not return the old instance to the pool.
        /// </summary>
        public override void Reset() { _lookAtCondition = null; }
    }
}
