/*
 * At Start, loads the graph named SimpleRegisterConfig through Resources and registers it, then
 * starts all state machines only when registration succeeds.
 */
using QFramework;
using UnityEngine;

namespace Visualization.Example
{
    public class SimpleRegisterExample : MonoBehaviour
    {
        private void Start()
        {
            var graph = Resources.Load<VisualizationGraph>("SimpleRegisterConfig");

            var success = VisualizationManager.Instance.RegisterFromVisualizationGraph(
                graph,
                true
            );

            if (success)
            {
                VisualizationManager.Instance.RegisterAndStartAllFsm();
            }
        }
    }
}
