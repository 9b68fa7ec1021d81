/*
 * Camera-side component that, each frame, turns a left or right mouse press into a ray from its
 * camera through the cursor and passes that ray to subscribers. It also relays Update, LateUpdate
 * and OnDisable. It needs a Camera on the same object, which it fetches in Start.
 */
using System;
using QFramework;
using UnityEngine;

namespace Visualization {
    public class RayCastHelper : MonoBehaviour {
        public Action<Ray> OnClickedLeftAction;

        public Action<Ray> OnClickedRightAction;

        public Action OnUpdateAction;
        public Action OnLateUpdateAction;

        public Action OnDisableAction;

        private Camera _camera;

        /// <summary>
        /// The camera is cached once here, and Update depends on it.
        /// </summary>
        private void Start() { _camera = GetComponent<Camera>(); }

        private void Update() {
            // The update callback runs before the press checks, so a flag cleared here can be set
            // again by a press in the same Update call.
            OnUpdateAction?.Invoke();
            // ScreenPointToRay maps the mouse position in pixels to a world-space ray from this
            // camera.
            if (Input.GetMouseButtonDown(0)) { PerformRayCast(_camera.ScreenPointToRay(Input.mousePosition), OnClickedLeftAction); }
            if (Input.GetMouseButtonDown(1)) { PerformRayCast(_camera.ScreenPointToRay(Input.mousePosition), OnClickedRightAction); }
        }

        /// <summary>
        /// params allows a single delegate to be passed, and null entries are skipped.
        /// </summary>
        private void PerformRayCast(Ray ray, params Action<Ray>[] actions) {
            foreach (var action in actions) { action?.Invoke(ray); }
        }

        private void LateUpdate() { OnLateUpdateAction?.Invoke(); }
        private void OnDisable() { OnDisableAction?.Invoke(); }

        /// <summary>
        /// Setting the fields to null drops every subscriber at once.
        /// </summary>
        public void Clear() {
            OnClickedLeftAction = null;
            OnClickedRightAction = null;
            OnUpdateAction = null;
            OnLateUpdateAction = null;
            OnDisableAction = null;
        }

        /// <summary>
        /// Clearing on destroy releases every handler together with the component.
        /// </summary>
        private void OnDestroy() { Clear(); }
    }
}
