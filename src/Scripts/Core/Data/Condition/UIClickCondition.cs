/*
 * Turns a pointer click on a UI element into a condition. OnStart finds the element by path, adds
 * or reuses a UIClickHelper on it and subscribes handlers: a click with the chosen button sets
 * IsClicked, and the helper's LateUpdate and OnDisable clear it. The flag is cleared in
 * LateUpdate, so a click stays visible to evaluations until the helper's next LateUpdate.
 */
using System;
using QFramework;
using QFrameworkExtension;
using UnityEngine;

namespace Visualization {
    public class UIClickCondition : BaseCondition {
        private static readonly SimpleObjectPool<UIClickCondition> SimpleObjectPool =
            new SimpleObjectPool<UIClickCondition>(() => new UIClickCondition(), null, 10);

        /// <summary>
        /// Set only by the click handler and cleared by the helper's LateUpdate and OnDisable
        /// callbacks.
        /// </summary>
        private bool IsClicked { get; set; }

        private string GameObjectPath { get; set; }

        private MouseType MouseType { get; set; }

        private GameObject UIObject { get; set; }

        private UIClickHelper UIClickHelper { get; set; }

        public static UIClickCondition Allocate(string gameObjectPath, MouseType mouseType) {
            var uiClickCondition = SimpleObjectPool.Allocate();
            uiClickCondition.GameObjectPath = gameObjectPath;
            uiClickCondition.MouseType = mouseType;
            // The inherited Reset runs after both settings are stored.
            uiClickCondition.Reset();

            return uiClickCondition;
        }

        protected override void OnStart() {
            UIObject = GameObjectFinder.FindObjectByFullPath(GameObjectPath, true);
            if (UIObject == null) { return; }
            // GetOrAddComponent reuses an existing helper, so conditions on the same element share
            // one helper and each one adds its own handlers.
            UIClickHelper = UIObject.GetOrAddComponent<UIClickHelper>();
            UIClickHelper.OnLateUpdateAction += () => IsClicked = false;
            UIClickHelper.OnDisableAction += () => IsClicked = false;
            switch (MouseType) {
                case MouseType.LeftButton:
                    UIClickHelper.OnClickedLeftAction += () =>
                        IsClicked = true;
                    break;
                case MouseType.RightButton:
                    UIClickHelper.OnClickedRightAction += () =>
                        IsClicked = true;
                    break;
                default:
                    // A MouseType outside the two handled buttons throws during OnStart.
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override bool OnCondition() {
            if (UIObject == null) { return false; }
            // If OnStart found no element, no helper exists and the result is false.
            if (UIClickHelper == null) { return false; }
            return IsClicked;
        }
    }
}
