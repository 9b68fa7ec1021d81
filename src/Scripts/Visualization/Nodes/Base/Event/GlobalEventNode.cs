/*
 * Registers a per-frame check that starts the actions wired to its action ports whenever its
 * connected condition nodes pass. OnCondition combines the nodes from ConditionNodes according to
 * conditionType. On each passing frame the callback collects the action ports into a sequence or a
 * parallel container, chosen by executeType. _isFinished is shared by the frame callback and the
 * started action's completion callback, and it blocks restarts unless enableActionUnFinished is
 * set. targetType decides whether the registration lasts until the scene unloads or until the
 * object at gameObjectPath is destroyed.
 */
using System;
using System.Linq;
using QFramework;
using QFrameworkExtension;
using UnityEngine;
using XNode;

namespace Visualization
{
    [CreateNodeMenu("事件/全局事件注册")]
    public class GlobalEventNode : BaseEventNode
    {
        public override string NodeName => "全局事件注册";
        [TextArea(5,10)]
        public string Message;

        public TargetType targetType;
        public string gameObjectPath;
        protected override TargetType TargetType => targetType;
        
        private void GetObjectPath()
        {
            gameObjectPath = gameObjectPath.GetCurrentGameObjectPath();
        }
        [Output(connectionType = ConnectionType.Override, dynamicPortList = true)]
        public System.Collections.Generic.List<ConditionPort> conditions;
        public ConditionType conditionType;
        
            
        /// <summary>
        /// 过滤出连接了状态节点的输出端口
        /// </summary>
        private System.Collections.Generic.List<BaseConditionNode> ConditionNodes
        {
            get
            {
                // Rebuilt from the ports on every read. Only connected ports whose field name
                // contains "conditions" (case-sensitive) count, and each connected node is read as
                // a BaseConditionNode.
                return DynamicOutputs
                    .Where(output => output.IsConnected && output.fieldName.Contains("conditions"))
                    .Select(output => output.Connection.node.As<BaseConditionNode>())
                    .ToList();
            }
        }
        /// <summary>
        /// With no connected conditions the result is true. For two conditions returning true and
        /// false, All gives false and Or gives true, and any unlisted conditionType gives true. All
        /// stops at the first false and Or stops at the first true, so later conditions are not
        /// invoked in those cases.
        /// </summary>
        bool OnCondition()
        {
            if (ConditionNodes.Count == 0)
            {
                return true;
            }
            switch (conditionType)
            {
                case ConditionType.All:
                    return ConditionNodes.All(cond=>cond.Condition.Invoke());
                case ConditionType.Or:
                    return ConditionNodes.Any(cond=>cond.Condition.Invoke());
                default:
                    return true;
            }
        }
        
        /// <summary>
        /// 执行模式
        /// </summary>
        public ExecuteType executeType;
        /// <summary>
        /// 是否已经完成
        /// </summary>
        bool _isFinished = true;
        /// <summary>
        /// 是否允许动作未完成时继续执行
        /// </summary>
        public bool enableActionUnFinished = true;
        /// <summary>
        /// 继续执行
        /// </summary>
        [Output(connectionType = ConnectionType.Override, dynamicPortList = true)] public System.Collections.Generic.List<ActionPort> actions;

        public override void RegisterEvent()
        {
            // Condition nodes are reset once, before the per-frame callback is hooked.
            ConditionNodes.ForEach(node => node.Reset());
            switch (targetType)
            {
                case TargetType.Global:
                    ActionKit.OnUpdate.Register(() =>
                    {
                        if (OnCondition())
                        {
                            // With enableActionUnFinished true, every frame the condition holds
                            // starts another run, even while earlier runs continue. With false, a
                            // condition that is true for three frames in a row, while the first
                            // run is still going, starts a run only on the first frame and waits
                            // for it to complete.
                            if (_isFinished || enableActionUnFinished)
                            {
                                _isFinished = false;
                                // Blocking runs the connected actions one after another in port
                                // order; any other mode runs them together.
                                var action = executeType == ExecuteType.Blocking
                                    ? ActionKit.Sequence()
                                    : ActionKit.Parallel();
                                foreach (var output in DynamicOutputs)
                                {
                                    // Action ports match "actions" case-insensitively, unlike the
                                    // case-sensitive conditions match.
                                    if (output.IsConnected && output.fieldName.IndexOf("actions", StringComparison.OrdinalIgnoreCase) >= 0)
                                    {
                                        var result = output.Connection.node.As<BaseActionNode>().Action;
                                        action.Append(result);
                                    }
                                }

                                // Completion reopens the gate for the next start.
                                action.StartCurrentScene(() =>
                                {
                                    _isFinished = true;
                                });
                            }
                        }
                    }).UnRegisterWhenCurrentSceneUnloaded();
                    break;
                case TargetType.Custom:
                    // The found object only bounds the registration's lifetime. If no object
                    // matches the path, nothing is registered and nothing is logged.
                    var gameObj = GameObjectFinder.FindObjectByFullPath(gameObjectPath, true);
                    if (gameObj == null)
                    {
                        return;
                    }
                    ActionKit.OnUpdate.Register(() =>
                    {
                        if (OnCondition() && (_isFinished || enableActionUnFinished))
                        {
                            _isFinished = false;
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

                            action.StartCurrentScene(() => _isFinished = true);
                        }
                    }).UnRegisterWhenGameObjectDestroyed(gameObj);
                    break;
                default:
                    // Any other targetType throws.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
