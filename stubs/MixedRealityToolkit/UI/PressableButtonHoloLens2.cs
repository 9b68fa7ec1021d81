// Stand-in for MRTK's (Mixed Reality Toolkit, HoloLens device toolkit) PressableButtonHoloLens2, written from the project's calls.
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI
{
    /// <summary>
    /// A button pressed by the finger; touches are played in through <see cref="Wearer.Touch"/>.
    /// </summary>
    public class PressableButtonHoloLens2 : MonoBehaviour
    {
        public UnityEvent ButtonPressed = new UnityEvent();
        public UnityEvent ButtonReleased = new UnityEvent();

        public bool IsTouching { get; internal set; }

        private void OnDisable()
        {
            IsTouching = false;
        }
    }
}
