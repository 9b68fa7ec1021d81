/*
 * Hooks the actions wired to the node's action ports onto one pointer event of a UI element.
 * RegisterEvent finds the object by gameObjectPath, requires a RectTransform, gets or adds its
 * UIEventRegister, and subscribes a handler for uiEventType. Each firing builds a new sequence or
 * parallel container from the connected action ports through GetAction and starts it. Earlier runs
 * are not tracked.
 */
using System;
using QFramework;
using QFrameworkExtension;
using UnityEngine;
using XNode;

namespace Visualization
{
    [CreateNodeMenu("事件/UI事件注册")]
    public class UIEventNode : BaseEventNode
    {
        public override string NodeName => "UI事件注册";

        [TextArea(5,10)]
        public string Message;
        
        public UIEventType uiEventType;
        public string gameObjectPath;
        private GameObject _uiGameObject;
        
        /// <summary>
        /// 执行模式
        /// </summary>
        public ExecuteType executeType;
        /// <summary>
        /// 继续执行
        /// </summary>
        [Output(connectionType = ConnectionType.Override, dynamicPortList = true)] public System.Collections.Generic.List<ActionPort> actions;
        
        void GetObjectPath()
        {
            gameObjectPath = gameObjectPath.GetCurrentGameObjectPath();
        }

        /// <summary>
        /// Blocking gives a sequence that runs the connected actions in port order; other modes
        /// give a parallel container. Ports match "actions" case-insensitively, and ports with no
        /// connection are skipped.
        /// </summary>
        IAction GetAction()
        {
            var action = executeType == ExecuteType.Blocking
                ? ActionKit.Sequence()
                : ActionKit.Parallel();
            foreach (var output in DynamicOutputs)
            {
                if (output.IsConnected && output.fieldName.IndexOf("actions", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    var result = output.Connection.node.As<BaseActionNode>().Action;
                    action.Append(result);
                }
            }

            return action;
        }
        public override void RegisterEvent()
        {
            _uiGameObject = GameObjectFinder.FindObjectByFullPath(gameObjectPath, true);
            // A missing object, or one without a RectTransform, logs an error and leaves no
            // handler subscribed.
            if (_uiGameObject == null || _uiGameObject.GetComponent<RectTransform>() == null)
            {
                Debug.LogError("UI事件注册失败，请确保物体" + gameObjectPath + "上存在RectTransform组件");
                return;
            }
            // One register per object is reused, so nodes targeting the same element add their
            // handlers to the same delegates.
            var uiEventRegister = _uiGameObject.GetOrAddComponent<UIEventRegister>();
            switch (uiEventType)
            {
                // Left and right click handlers also run on the second click of a double click,
                // because UIEventRegister raises both events for that click.
                case UIEventType.OnClickedLeft:
                    uiEventRegister.OnClickedLeftAction += () =>
                    {
                        GetAction().StartCurrentScene();
                    };
                    break;
                case UIEventType.OnClickedRight:
                    uiEventRegister.OnClickedRightAction += () =>
                    {
                        
                        GetAction().StartCurrentScene();
                    };
                    break;
                case UIEventType.OnDoubleClicked:
                    uiEventRegister.OnDoubleClickedAction += () =>
                    {
                        GetAction().StartCurrentScene();
                    };
                    break;
                // Enter and exit fire once per crossing of the element's bounds, not on every
                // frame.
                case UIEventType.OnPointerEnter:
                    uiEventRegister.OnPointerEnterAction += () =>
                    {                        
                        GetAction().StartCurrentScene();
                    };
                    break;
                case UIEventType.OnPointerExit:
                    uiEventRegister.OnPointerExitAction += () =>
                    {                        
                        GetAction().StartCurrentScene();
                    };
                    break;
                case UIEventType.OnPointerUp:
                    uiEventRegister.OnPointerUpAction += () =>
                    {
                        GetAction().StartCurrentScene();
                    };
                    break;
                default:
                    // Any uiEventType without a case throws.
                    throw new ArgumentOutOfRangeException();
            }
        }
        
    }
}
