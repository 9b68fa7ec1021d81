/*
 * Maps ids to the IAction of each CustomComplexActionNode in the graphs passed to RegisterAction.
 * Several graphs add to the same map, and a later node with an existing id replaces the earlier
 * action. GetAction and GetAndStart look actions up by id, and Clear empties the map.
 */
using System.Collections.Generic;
using QFramework;
using SmartDesktopVisualizationExtension;

namespace Visualization
{
    /// <summary>
    /// 按 id 管理可视化图中的自定义复合动作
    /// </summary>
    public class VisualizationExtensionManager : Singleton<VisualizationExtensionManager>
    {
        private readonly Dictionary<string, IAction> _actions = new Dictionary<string, IAction>();

        /// <summary>
        /// Private, so instances come only through the Singleton base.
        /// </summary>
        private VisualizationExtensionManager()
        {
        }

        /// <summary>
        /// 注册可视化图中每个自定义复合动作，每个 id 保留一个动作
        /// </summary>
        public void RegisterAction(VisualizationGraph graph)
        {
            foreach (var node in graph.nodes)
            {
                if (node is CustomComplexActionNode actionNode)
                {
                    _actions[actionNode.id] = actionNode.Action;
                }
            }
        }

        /// <summary>
        /// 通过 id 获取动作
        /// </summary>
        public IAction GetAction(string id)
        {
            // An unknown id logs an error and gives null; GetAndStart then starts nothing and
            // returns null.
            if (_actions.TryGetValue(id, out var action))
            {
                return action;
            }
            $"找不到动作{id}".LogError();
            return null;
        }

        /// <summary>
        /// 通过 id 获取并开始动作
        /// </summary>
        public IAction GetAndStart(string id)
        {
            var action = GetAction(id);
            action?.StartCurrentScene();
            return action;
        }

        /// <summary>
        /// 清除所有动作
        /// </summary>
        public void Clear()
        {
            _actions.Clear();
        }
    }
}
