/*
 * Relays UI pointer clicks and lifecycle messages from an EventTrigger-derived component as public
 * Action fields. The EventSystem calls OnPointerClick on this component, which sends left and
 * right clicks to separate callbacks. Clear sets every callback to null and runs on destroy.
 */
using System;
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Visualization {
    public class UIClickHelper : EventTrigger {
        public Action OnClickedLeftAction;
        public Action OnClickedRightAction;
        public Action OnUpdateAction;
        public Action OnLateUpdateAction;
        public Action OnDisableAction;

        public override void OnPointerClick(PointerEventData eventData) {
            // Middle clicks, and any other button, invoke nothing.
            switch (eventData.button) {
                case PointerEventData.InputButton.Left:
                    OnClickedLeftAction?.Invoke();
                    break;
                case PointerEventData.InputButton.Right:
                    OnClickedRightAction?.Invoke();
                    break;
                case PointerEventData.InputButton.Middle:
                    break;
            }
        }

        /// <summary>
        /// These relays let UIClickCondition clear its flag in LateUpdate and when the element is
        /// disabled.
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
