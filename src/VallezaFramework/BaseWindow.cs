/*
 * Base for windows. A static map holds one window per concrete type; Register fills it at startup
 * and hides each window. Showing binds the view once (InitView, then InitListener), then activates
 * the object and calls Init. Hiding deactivates it and calls OnViewHide.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VallezaFramework
{
    /// <summary>
    /// 窗口：首次显示时绑定界面（InitView、InitListener），每次显示调用 Init，每次隐藏调用 OnViewHide
    /// </summary>
    public abstract class BaseWindow : FrameworkBehaviour
    {
        /// <summary>
        /// Keyed by runtime type, so a second window of the same type replaces the first.
        /// </summary>
        private static readonly Dictionary<Type, BaseWindow> Windows = new Dictionary<Type, BaseWindow>();

        private bool isBound;

        internal static void Register(BaseWindow window)
        {
            Windows[window.GetType()] = window;
            window.gameObject.SetActive(false);
        }

        internal static void ClearWindows()
        {
            Windows.Clear();
        }

        internal static BaseWindow GetWindow(Type windowType)
        {
            // A destroyed window compares equal to null in Unity and is reported as missing.
            if (Windows.TryGetValue(windowType, out BaseWindow window) && window != null)
            {
                return window;
            }
            Debug.LogError("找不到窗口:" + windowType.Name);
            return null;
        }

        public abstract void Init();

        protected abstract void InitView();

        protected abstract void InitListener();

        public virtual void OnViewHide()
        {
        }

        public void ShowThisView()
        {
            // Showing a window that is already active and bound does nothing, so Init never runs
            // twice in a row.
            if (gameObject.activeSelf && isBound)
            {
                return;
            }
            if (!isBound)
            {
                isBound = true;
                InitView();
                InitListener();
            }
            // The object is activated before Init, so Init runs on an active object.
            gameObject.SetActive(true);
            Init();
        }

        public void HideThisView()
        {
            // Hiding an inactive window skips OnViewHide.
            if (!gameObject.activeSelf)
            {
                return;
            }
            gameObject.SetActive(false);
            OnViewHide();
        }

        protected void BindUi<T>(ref T component, string path)
        {
            Transform child = transform.Find(path);
            if (child == null)
            {
                Debug.LogError(GetType().Name + "找不到界面物体:" + path);
                return;
            }
            // GameObject is special-cased because it is not a component. A missing child logs an
            // error and leaves the field unchanged.
            component = typeof(T) == typeof(GameObject) ? (T)(object)child.gameObject : child.GetComponent<T>();
        }

        protected void DisPlayObj(bool isShow, params Component[] components)
        {
            foreach (Component component in components)
            {
                component.gameObject.SetActive(isShow);
            }
        }

        protected void DisPlayObj(bool isShow, params GameObject[] gameObjects)
        {
            foreach (GameObject obj in gameObjects)
            {
                obj.SetActive(isShow);
            }
        }
    }
}
