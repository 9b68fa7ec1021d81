/*
 * At Start, hands the inspector-assigned graph to VisualizationManager.OnlyRegisterEvent and makes
 * no other call.
 */
using UnityEngine;

namespace Visualization.Example
{
    public class OnlyRegisterEventExample : MonoBehaviour
    {
        public VisualizationGraph visualizationConfig;

        private void Start()
        {
            VisualizationManager.Instance.OnlyRegisterEvent(visualizationConfig);
        }
    }
}
