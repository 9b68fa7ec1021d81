/*
 * Graph node that creates an ObjClickCondition for its path and mouse button on first evaluation
 * and forwards evaluations to it until Reset.
 */
using UnityEngine;
using XNode;

namespace Visualization {
    [Node.CreateNodeMenu("条件/物体点击")]
    public class ObjClickConditionNode : BaseConditionNode {
        public MouseType mouseType;

        //Obj Click Condition
        public string gameObjectPath;

        private ObjClickCondition _objClickCondition;

        public override string NodeName => "物体点击";

        /// <summary>
        /// Refreshes gameObjectPath from GlobalKit, passing the current value in.
        /// </summary>
        private void GetObjectPath() { gameObjectPath = GlobalKit.GetCurrentGameObjectPath(gameObjectPath); }


        protected override bool OnCondition() {
            if (_objClickCondition == null) {
                _objClickCondition =
                    ObjClickCondition.Allocate(gameObjectPath, mouseType);
            }

            // Guards against Allocate handing back null, which would otherwise throw on Invoke.
            if (_objClickCondition == null) { return false; }

            return _objClickCondition.Condition.Invoke();
        }


        /// <summary>
        /// The next evaluation after this allocates a new condition from the current fields.
        /// </summary>
        public override void Reset() { _objClickCondition = null; }
    }
}
