/*
 * MonoBehaviour that relays Unity's per-object mouse and lifecycle messages through public Action
 * fields, so condition objects can subscribe without being components. Clicks are detected in
 * OnMouseOver, which Unity sends only while the cursor is over this object's collider. Clear sets
 * every callback to null, and it runs on destroy.
 */
using System;
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Visualization {
    public class ObjClickHelper : MonoBehaviour {
        public Action OnClickedLeftAction;
        public Action OnClickedRightAction;
        public Action OnUpdateAction;
        public Action OnLateUpdateAction;
        public Action OnDisableAction;

        private void OnMouseOver() {
            // Skips the click when the pointer is over an EventSystem UI element, so a click on UI
            // that covers the object does not count.
            if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) { return; }

            // GetMouseButtonDown is true only on the press frame, and the two buttons are checked
            // independently.
            if (Input.GetMouseButtonDown(0)) { OnClickedLeftAction?.Invoke(); }

            if (Input.GetMouseButtonDown(1)) { OnClickedRightAction?.Invoke(); }
        }


        //Monobehaviour event | Unity event method
        private void OnMouseDown() {
            if (EventSystem.current != null) {
                EventSystem.current.IsPointerOverGameObject();
            }
        }

        /// <summary>
        /// These relays let ObjClickCondition clear its click flag each frame and when the object
        /// is disabled.
        /// </summary>
        private void Update() { OnUpdateAction?.Invoke(); }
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
