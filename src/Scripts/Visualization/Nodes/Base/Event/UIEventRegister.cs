/*
 * Receives pointer callbacks from the EventSystem through EventTrigger overrides and forwards them
 * to the delegate fields that UI event nodes subscribe to. OnDestroy drops all subscribers.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Visualization
{
    public class UIEventRegister : EventTrigger
    {
        public Action OnClickedLeftAction;
        public Action OnClickedRightAction;
        public Action OnDoubleClickedAction;
        public Action OnPointerEnterAction;
        public Action OnPointerExitAction;
        public Action OnPointerUpAction;

        private float _lastClickTime;
        public float clickInterval = 0.3f;

        public override void OnPointerClick(PointerEventData eventData)
        {
            // Any button counts for the double-click check, and the single-click dispatch below
            // still runs. Left clicks at 2.00 s and 2.20 s raise a left click, then a double click
            // plus a second left click. A right click followed by a left click within 0.3 s also
            // counts as a double click.
            if ((Time.time - _lastClickTime) <= clickInterval)
            {
                OnDoubleClickedAction?.Invoke();
            }
            _lastClickTime = Time.time;
            // Middle and other buttons raise no single-click delegate.
            switch (eventData.button)
            {
                case PointerEventData.InputButton.Left:
                    OnClickedLeftAction?.Invoke();
                    break;
                case PointerEventData.InputButton.Right:
                    OnClickedRightAction?.Invoke();
                    break;
            }
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            OnPointerEnterAction?.Invoke();
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            OnPointerExitAction?.Invoke();
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            OnPointerUpAction?.Invoke();
        }
        
        
        private void OnDestroy()
        {
            OnClickedLeftAction = null;
            OnClickedRightAction = null;
            OnDoubleClickedAction = null;
            OnPointerEnterAction = null;
            OnPointerExitAction = null;
            OnPointerUpAction = null;
        }
    }
}
