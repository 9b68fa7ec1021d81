/*
 * Forwards Unity's mouse callbacks on a collider object to the delegate fields that event nodes
 * subscribe to. Each callback first returns when an EventSystem exists and the pointer is over a
 * UI element, so UI in front blocks these events. The null check lets the component work in scenes
 * without an EventSystem. OnDestroy drops all subscribers.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Visualization
{
    public class ObjEventRegister : MonoBehaviour
    {
        public Action OnClickedLeftAction;
        public Action OnClickedRightAction;
        public Action OnDoubleClickedAction;
        public Action OnMouseEnterAction;
        public Action OnMouseExitAction;
        public Action OnMouseUpAction;
        public Action OnMouseOverAction;

        private float _lastClickTime;
        public float clickInterval = 0.3f;

        private void OnMouseDown()
        {
            if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) 
            {
                return;
            }

            // Each press is compared with the previous press time. Presses at 1.00 s and 1.25 s
            // differ by 0.25, which is within 0.3, so a double click fires; presses at 1.00 s and
            // 1.40 s do not. The time is stored either way, so a third quick press fires again.
            // Because _lastClickTime starts at 0, a press within clickInterval of startup also
            // fires.
            if ((Time.time - _lastClickTime) <= clickInterval)
            {
                OnDoubleClickedAction?.Invoke();
            }
            _lastClickTime = Time.time;
        }
        private void OnMouseOver()
        {
            if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) 
            {
                return;
            }

            // Buttons are polled while the pointer is over the object, so single clicks fire on
            // the frame of the press.
            if (Input.GetMouseButtonDown(0)) 
            {
                OnClickedLeftAction?.Invoke();
            }

            if (Input.GetMouseButtonDown(1))
            {
                OnClickedRightAction?.Invoke();
            }
            
            OnMouseOverAction?.Invoke();
        }
        private void OnMouseEnter()
        {
            if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) 
            {
                return;
            }
            OnMouseEnterAction?.Invoke();
        }
        private void OnMouseExit()
        {
            if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) 
            {
                return;
            }
            OnMouseExitAction?.Invoke();
        }
        private void OnMouseUp()
        {
            if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) 
            {
                return;
            }
            OnMouseUpAction?.Invoke();
        }
        private void OnDestroy()
        {
            OnClickedLeftAction = null;
            OnClickedRightAction = null;
            OnDoubleClickedAction = null;
            OnMouseEnterAction = null;
            OnMouseExitAction = null;
            OnMouseUpAction = null;
            OnMouseOverAction = null;
        }
    }
}
