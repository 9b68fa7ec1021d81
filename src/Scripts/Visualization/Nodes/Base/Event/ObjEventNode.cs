/*
 * Hooks the actions wired to the node's action ports onto one mouse event of a scene object that
 * has a Collider. RegisterEvent finds the object by gameObjectPath, gets or adds its
 * ObjEventRegister, and subscribes a handler for the chosen objEventType. Each time the event
 * fires, GetAction builds a new sequence or parallel container from the connected action ports and
 * starts it. No completion state is kept, so repeated events start overlapping runs.
 */
using System;
using QFramework;
using QFrameworkExtension;
using UnityEngine;
using XNode;

namespace Visualization
{
    [CreateNodeMenu("事件/物体事件注册")]
    public class ObjEventNode : BaseEventNode
    {
        public override string NodeName => "物体事件注册";

        [TextArea(5,10)]
        public string Message;
        
        public ObjEventType objEventType;
        public string gameObjectPath;
        private GameObject _gameObject;
        /// <summary>
        /// 执行模式
        /// </summary>
        public ExecuteType executeType;
        [Output(connectionType = ConnectionType.Override, dynamicPortList = true)] public System.Collections.Generic.List<ActionPort> actions;
        
        void GetObjectPath()
        {
            gameObjectPath = gameObjectPath.GetCurrentGameObjectPath();
        }

        /// <summary>
        /// Blocking appends the connected actions into a sequence that runs them in port order;
        /// other modes put them in a parallel container. Ports match "actions" case-insensitively,
        /// and unconnected ports are skipped.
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
            _gameObject = GameObjectFinder.FindObjectByFullPath(gameObjectPath, true);
            // Unity raises its OnMouse callbacks only on objects with a Collider. If the object is
            // missing or has no Collider, an error is logged and nothing is subscribed.
            if (_gameObject == null || _gameObject.GetComponent<Collider>() == null)
            {
                Debug.LogError("物体事件注册失败，请确保物体" + gameObjectPath + "上存在Collider组件");
                return;
            }
            // GetOrAddComponent keeps one register per object, so several nodes targeting the same
            // object add their handlers to the same delegates with +=.
            var objEventRegister = _gameObject.GetOrAddComponent<ObjEventRegister>();
            switch (objEventType)
            {
                case ObjEventType.OnClickedLeft:
                    objEventRegister.OnClickedLeftAction += () =>
                    {
                        GetAction().StartCurrentScene();
                    };
                    break;
                case ObjEventType.OnClickedRight:
                    objEventRegister.OnClickedRightAction += () =>
                    {
                        GetAction().StartCurrentScene();
                    };
                    break;
                case ObjEventType.OnDoubleClicked:
                    objEventRegister.OnDoubleClickedAction += () =>
                    {
                        GetAction().StartCurrentScene();
                    };
                    break;
                case ObjEventType.OnMouseEnter:
                    objEventRegister.OnMouseEnterAction += () =>
                    {
                        GetAction().StartCurrentScene();
                    };
                    break;
                case ObjEventType.OnMouseExit:
                    objEventRegister.OnMouseExitAction += () =>
                    {
                        GetAction().StartCurrentScene();
                    };
                    break;
                case ObjEventType.OnMouseUp:
                    objEventRegister.OnMouseUpAction += () =>
                    {
                        GetAction().StartCurrentScene();
                    };
                    break;
                // OnMouseOver is raised on every frame the pointer stays on the object, so this
                // starts a new action run on each such frame.
                case ObjEventType.OnMouseOver:
                    objEventRegister.OnMouseOverAction += () =>
                    {
                        GetAction().StartCurrentScene();
                    };
                    break;
                default:
                    // Any objEventType without a case throws instead of registering nothing.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
