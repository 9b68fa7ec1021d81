/*
 * Gives scene components and windows short calls into the entity registry of
 * EntityFrameComponent.Instance and the window map of BaseWindow. Window calls do nothing when
 * GetWindow finds no window (it logs that); GetViewState then reports false, and otherwise reports
 * whether the window's own object is active.
 */
using System;
using UnityEngine;

namespace VallezaFramework
{
    /// <summary>
    /// 场景组件与窗口共用的实体和窗口操作
    /// </summary>
    public abstract class FrameworkBehaviour : MonoBehaviour
    {
        protected T GetEntity<T>(string entityName)
        {
            return EntityFrameComponent.Instance.GetEntity<T>(entityName);
        }

        protected void DisplayEntity(bool isShow, params string[] entityNames)
        {
            EntityFrameComponent.Instance.DisplayEntity(isShow, entityNames);
        }

        protected bool GetEntityState(string entityName)
        {
            return EntityFrameComponent.Instance.GetEntityState(entityName);
        }

        protected void ShowView(Type windowType)
        {
            BaseWindow.GetWindow(windowType)?.ShowThisView();
        }

        protected void HideView(Type windowType)
        {
            BaseWindow.GetWindow(windowType)?.HideThisView();
        }

        protected bool GetViewState(Type windowType)
        {
            BaseWindow window = BaseWindow.GetWindow(windowType);
            return window != null && window.gameObject.activeSelf;
        }
    }
}
