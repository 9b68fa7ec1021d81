/*
 * Asset graph whose nodes VisualizationManager turns into state machines and event registrations.
 */
using UnityEngine;
using XNode;

namespace Visualization
{
    [CreateAssetMenu(menuName = "状态机配置/新建状态机配置", fileName = "StateConfig")]
    public class VisualizationGraph : NodeGraph
    {   
    }
}
