/*
 * Turns a mouse click on a scene object into a condition. OnStart finds the object by path and
 * adds or reuses an ObjClickHelper on it. It then subscribes handlers: a click with the chosen
 * button sets IsClicked, and the helper's Update and OnDisable clear it. OnCondition returns that
 * flag, so a click reads as true only between the click and the helper's next Update or disable.
 */
using System;
using QFramework;
using QFrameworkExtension;
using UnityEngine;

namespace Visualization {
    public class ObjClickCondition : BaseCondition {
        private static readonly SimpleObjectPool<ObjClickCondition> SimpleObjectPool =
            new SimpleObjectPool<ObjClickCondition>(() => new ObjClickCondition(), null, 10);

        /// <summary>
        /// Set only by the click handler and cleared by the helper's Update and OnDisable
        /// callbacks.
        /// </summary>
        private bool IsClicked { get; set; }

        private string GameObjectPath { get; set; }

        private MouseType MouseType { get; set; }

        private GameObject GameObject { get; set; }

        private ObjClickHelper ObjClickHelper { get; set; }

        public static ObjClickCondition Allocate(string gameObjectPath, MouseType mouseType) {
            var objClickCondition = SimpleObjectPool.Allocate();
            objClickCondition.GameObjectPath = gameObjectPath;
            objClickCondition.MouseType = mouseType;
            // The inherited Reset runs after both settings are stored.
            objClickCondition.Reset();

            return objClickCondition;
        }

        protected override void OnStart() {
            GameObject = GameObjectFinder.FindObjectByFullPath(GameObjectPath, true);
            if (GameObject == null) { return; }
            // GetOrAddComponent reuses an existing helper, so several conditions on the same
            // object share one helper and each one adds its own handlers to it.
            ObjClickHelper = GameObject.GetOrAddComponent<ObjClickHelper>();
            // Clearing the flag every frame turns the click into a short pulse, not a latched
            // state.
            ObjClickHelper.OnUpdateAction += () => IsClicked = false;
            ObjClickHelper.OnDisableAction += () => IsClicked = false;
            switch (MouseType) {
                case MouseType.LeftButton:
                    ObjClickHelper.OnClickedLeftAction += () =>
                        IsClicked = true;
                    break;
                case MouseType.RightButton:
                    ObjClickHelper.OnClickedRightAction += () =>
                        IsClicked = true;
                    break;
                default:
                    // A MouseType outside the two handled buttons throws during OnStart.
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override bool OnCondition() {
            if (GameObject == null) { return false; }
            // If OnStart found no object, no helper was attached and the condition stays false.
            if (ObjClickHelper == null) { return false; }
            return IsClicked;
        }
    }
}
