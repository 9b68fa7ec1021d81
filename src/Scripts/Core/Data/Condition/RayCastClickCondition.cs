/*
 * Graph node for clicking a scene object through a camera raycast. It holds the target path, an
 * optional camera path, the ray distance and an optional layer mask. It creates one
 * RayCastCondition from them on first evaluation and reuses it until Reset.
 */
using QFramework;
using UnityEngine;
using XNode;

namespace Visualization {
    [Node.CreateNodeMenu("条件/射线点击")]
    public class RayCastClickConditionNode : BaseConditionNode {
        public MouseType mouseType;

        //Obj Click Condition
        public string gameObjectPath;

        //RayCast Click Condition
        public bool isSpecifiedCamera;
        /// <summary>
        /// Read only when isSpecifiedCamera is true; otherwise the main camera is used.
        /// </summary>
        public string cameraPath;
        public float rayDistance = 1000;

        public bool isSpecifiedLayer;
        /// <summary>
        /// Applied only when isSpecifiedLayer is true; otherwise the raycast tests every layer.
        /// </summary>
        public LayerMask layerMask;

        private RayCastCondition _rayCastCondition;

        public override string NodeName => "射线点击";

        private void GetObjectPath() { gameObjectPath = GlobalKit.GetCurrentGameObjectPath(gameObjectPath); }

        /// <summary>
        /// Refreshes cameraPath from GlobalKit, passing the current value in.
        /// </summary>
        private void GetCameraPath() { cameraPath = GlobalKit.GetCurrentGameObjectPath(cameraPath); }


        /// <summary>
        /// Allocation is lazy, so the condition captures the field values at first evaluation.
        /// </summary>
        protected override bool OnCondition() {
            if (_rayCastCondition == null) {
                _rayCastCondition =
                    RayCastCondition.Allocate(mouseType, gameObjectPath, rayDistance, isSpecifiedCamera, cameraPath,
                        isSpecifiedLayer, layerMask);
            }

            return _rayCastCondition.Condition.Invoke();
        }


        /// <summary>
        /// The next evaluation after this allocates a new condition from the current fields.
        /// </summary>
        public override void Reset() { _rayCastCondition = null; }
    }
}
