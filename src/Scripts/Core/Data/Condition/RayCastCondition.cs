/*
 * Reports a click on a scene object by casting a physics ray from a camera through the mouse
 * position. Allocate draws from a pool of 3 and substitutes an empty camera path when no camera is
 * specified, or all layers when no mask is. OnStart finds the object, picks the camera and
 * attaches or reuses a RayCastHelper on it. Its handlers set IsClicked when the hit collider
 * belongs to the object, and the helper's Update and OnDisable clear the flag. OnCondition returns
 * the flag, or false if setup stopped early.
 */
using System;
using QFramework;
using QFrameworkExtension;
using UnityEngine;

namespace Visualization {
    public class RayCastCondition : BaseCondition {
        private static readonly SimpleObjectPool<RayCastCondition> SimpleObjectPool =
            new SimpleObjectPool<RayCastCondition>(() => new RayCastCondition(), null, 3);

        private bool IsClicked { get; set; }

        private string GameObjectPath { get; set; }
        private MouseType MouseType { get; set; }
        private GameObject GameObject { get; set; }
        private string CameraPath { get; set; }
        private Camera Camera { get; set; }
        private float RayDistance { get; set; }
        private LayerMask LayerMask { get; set; }

        private RayCastHelper RayCastHelper { get; set; }

        public static RayCastCondition Allocate(MouseType mouseType, string gameObjectPath, float rayDistance,
            bool isSpecifiedCamera,
            string cameraPath, bool isSpecifiedLayer, LayerMask layerMask) {
            var rayCastCondition = SimpleObjectPool.Allocate();

            rayCastCondition.MouseType = mouseType;
            rayCastCondition.GameObjectPath = gameObjectPath;
            rayCastCondition.RayDistance = rayDistance;
            // An empty path tells OnStart to fall back to Camera.main.
            rayCastCondition.CameraPath = isSpecifiedCamera ? cameraPath : "";
            // Physics.AllLayers selects every layer, so an unspecified mask filters nothing.
            rayCastCondition.LayerMask = isSpecifiedLayer ? layerMask : (LayerMask)Physics.AllLayers;

            return rayCastCondition;
        }

        protected override void OnStart() {
            GameObject = GameObjectFinder.FindObjectByFullPath(GameObjectPath, true);
            if (GameObject == null) {
                return;
            }

            // The ?. operator yields a null camera when the path lookup returns null, so the error
            // branch below handles it.
            Camera = string.IsNullOrEmpty(CameraPath)
                ? Camera.main
                : GameObjectFinder.FindObjectByFullPath(CameraPath, true)?.GetComponent<Camera>();

            // Setup stops before a helper is attached, so OnCondition keeps returning false.
            if (Camera == null) {
                Debug.LogError($"{CameraPath}:找不到相机组件请检查");
                return;
            }

            // The helper sits on the camera object, so every condition using that camera shares it
            // and adds its own handlers.
            RayCastHelper = Camera.GetOrAddComponent<RayCastHelper>();

            RayCastHelper.OnUpdateAction += () => IsClicked = false;
            RayCastHelper.OnDisableAction += () => IsClicked = false;
            switch (MouseType) {
                case MouseType.LeftButton:
                    RayCastHelper.OnClickedLeftAction += ray => {
                        // Physics.Raycast reports only the nearest hit within RayDistance (1000 by
                        // default in the node), so a target hidden behind another collider in the
                        // mask is not clicked.
                        if (!Physics.Raycast(ray, out var raycastHit, RayDistance, LayerMask)) { return; }

                        // Only a collider on the target object itself counts; a hit on a child's
                        // collider fails this test.
                        if (raycastHit.collider.gameObject != GameObject) { return; }

                        IsClicked = true;
                    };
                    break;
                case MouseType.RightButton:
                    RayCastHelper.OnClickedRightAction += ray => {
                        if (!Physics.Raycast(ray, out var raycastHit, RayDistance, LayerMask)) { return; }

                        if (raycastHit.collider.gameObject != GameObject) { return; }


                        IsClicked = true;
                    };
                    break;
                default:
                    // A MouseType outside the two handled buttons throws during OnStart.
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override bool OnCondition() {
            if (GameObject == null) { return false; }
            // A missing target object or camera leaves no helper, so the result is false.
            if (RayCastHelper == null) { return false; }
            return IsClicked;
        }
    }
}
