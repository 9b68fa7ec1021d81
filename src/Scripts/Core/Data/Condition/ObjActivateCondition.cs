/*
 * Checks whether a scene object, found by its full path in OnStart, is active either by its own
 * flag or in the hierarchy. Instances come from a pool of 10 through Allocate, which stores the
 * settings and then calls the inherited Reset. OnCondition reads the object's active state on
 * every call, so the result follows later changes to the object or its parents.
 */
using QFramework;
using QFrameworkExtension;
using UnityEngine;

namespace Visualization {
    public class ObjActivateCondition : BaseCondition {
        private static readonly SimpleObjectPool<ObjActivateCondition> SimpleObjectPool =
            new SimpleObjectPool<ObjActivateCondition>(() => new ObjActivateCondition(), null, 10);

        private ActivateTarget ActivateTarget { get; set; }

        private ActivateStatus ActivateStatus { get; set; }

        private string GameObjectPath { get; set; }

        private GameObject GameObject { get; set; }

        public static ObjActivateCondition Allocate(string gameObjectPath, ActivateTarget activateTarget,
            ActivateStatus activateStatus) {
            var objActivateCondition = SimpleObjectPool.Allocate();

            objActivateCondition.GameObjectPath = gameObjectPath;
            objActivateCondition.ActivateTarget = activateTarget;
            objActivateCondition.ActivateStatus = activateStatus;

            // Reset runs only after the three settings are assigned.
            objActivateCondition.Reset();

            return objActivateCondition;
        }

        protected override void OnStart() {
            // The lookup always runs again here, so a reused pooled instance does not keep an
            // earlier object.
            GameObject = GameObjectFinder.FindObjectByFullPath(GameObjectPath, true);
        }

        protected override bool OnCondition() {
            // A missing object fails both Activate and DeActivate, so DeActivate does not treat an
            // absent object as inactive.
            if (GameObject == null) {
                return false;
            }

            // activeSelf reflects only the object's own flag, while activeInHierarchy is also
            // false when any parent is inactive. For example, an enabled child of a disabled
            // parent passes Self/Activate but fails InHierarchy/Activate.
            switch (ActivateTarget) {
                case ActivateTarget.Self:
                    // A status value outside Activate and DeActivate makes the check false.
                    return ActivateStatus switch {
                        ActivateStatus.Activate => GameObject.activeSelf,
                        ActivateStatus.DeActivate => !GameObject.activeSelf,
                        _ => false
                    };
                case ActivateTarget.InHierarchy:
                    return ActivateStatus switch {
                        ActivateStatus.Activate => GameObject.activeInHierarchy,
                        ActivateStatus.DeActivate => !GameObject.activeInHierarchy,
                        _ => false
                    };
                default:
                    return false;
            }
        }
    }
}
