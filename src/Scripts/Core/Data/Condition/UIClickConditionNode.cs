/*
 * Graph node that creates a UIClickCondition for its path and mouse button on first evaluation and
 * forwards evaluations to it until Reset.
 */
using UnityEngine;
using XNode;

namespace Visualization {
    [Node.CreateNodeMenu("条件/UI点击")]
    public class UIClickConditionNode : BaseConditionNode {
        public MouseType mouseType;

        public string gameObjectPath;

        private UIClickCondition _uiClickCondition;

        public override string NodeName => "UI点击";

        /// <summary>
        /// Refreshes gameObjectPath from GlobalKit, passing the current value in.
        /// </summary>
        private void GetObjectPath() { gameObjectPath = GlobalKit.GetCurrentGameObjectPath(gameObjectPath); }


        protected override bool OnCondition() {
            if (_uiClickCondition == null) {
                _uiClickCondition =
                    UIClickCondition.Allocate(gameObjectPath, mouseType);
            }

            // Guards against Allocate handing back null, which would otherwise throw on Invoke.
            if (_uiClickCondition == null) { return false; }

            return _uiClickCondition.Condition.Invoke();
        }


        /// <summary>
        /// The next evaluation after this allocates a new condition from the current fields.
        /// </summary>
        public override void Reset() { _uiClickCondition = null; }
    }
}
