/*
 * Graph node that builds an ObjActivateCondition from its serialized path, target and status on
 * first evaluation. It forwards every later evaluation to that condition until Reset.
 */
using UnityEngine;
using XNode;

namespace Visualization {
    [Node.CreateNodeMenu("条件/物体状态")]
    public class ObjActivateConditionNode : BaseConditionNode {
        public ActivateTarget activateTarget;
        public ActivateStatus activateStatus;


        public string gameObjectPath;

        private ObjActivateCondition _objActivateCondition;


        public override string NodeName => "物体状态";

        /// <summary>
        /// Refreshes gameObjectPath from GlobalKit, passing the current value in.
        /// </summary>
        private void GetObjectPath() {
            gameObjectPath = GlobalKit.GetCurrentGameObjectPath(gameObjectPath);
        }


        protected override bool OnCondition() {
            if (_objActivateCondition == null) {
                _objActivateCondition =
                    ObjActivateCondition.Allocate(gameObjectPath, activateTarget, activateStatus);
            }

            // Guards against Allocate handing back null, which would otherwise throw on Invoke.
            if (_objActivateCondition == null) { return false; }

            return _objActivateCondition.Condition.Invoke();
        }


        /// <summary>
        /// Clearing the reference makes the next evaluation allocate again, which picks up edited
        /// fields.
        /// </summary>
        public override void Reset() { _objActivateCondition = null; }
    }
}
