/*
 * At Start, registers the inspector-assigned graph with VisualizationManager and, only if that
 * reports success, registers and starts every state machine.
 */
using QFramework;
using UnityEngine;

namespace Visualization.Example
{
    public class CommonRegisterExample : MonoBehaviour
    {
        public VisualizationGraph visualizationConfig;

        private void Start()
        {
            var success = VisualizationManager.Instance.RegisterFromVisualizationGraph(
                visualizationConfig,
                true
            );

            if (success)
            {
                VisualizationManager.Instance.RegisterAndStartAllFsm();
            }
        }
    }
}
