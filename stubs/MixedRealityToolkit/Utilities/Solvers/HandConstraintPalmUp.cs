// Stand-in for MRTK's (Mixed Reality Toolkit, HoloLens device toolkit) HandConstraintPalmUp, written from the project's calls.
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.Utilities.Solvers
{
    /// <summary>
    /// Hand menu anchor: raises its events when a palm comes up or goes away,
    /// played in through <see cref="Wearer.Palm"/>.
    /// </summary>
    public class HandConstraintPalmUp : MonoBehaviour
    {
        public UnityEvent OnFirstHandDetected = new UnityEvent();
        public UnityEvent OnLastHandLost = new UnityEvent();

        /// <summary>
        /// Unlike MRTK's solver, nothing follows the hand.
        /// </summary>
        internal bool PalmUp { get; set; }

        private void OnDisable()
        {
            PalmUp = false;
        }
    }
}
