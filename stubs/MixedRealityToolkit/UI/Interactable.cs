// Stand-in for MRTK's (Mixed Reality Toolkit, HoloLens device toolkit) Interactable, written from the project's calls.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI
{
    /// <summary>
    /// A gaze/air-tap/touch target. Like the project's button prefab, a new one holds a focus receiver at [0]
    /// and a press receiver at [1]. The wearer's actions are played in through <see cref="Wearer"/>.
    /// </summary>
    public class Interactable : MonoBehaviour
    {
        /// <summary>
        /// A new MRTK Interactable starts with an empty list; here two receivers are preset.
        /// </summary>
        public List<InteractableEvent> InteractableEvents = new List<InteractableEvent>
        {
            new InteractableEvent { ReceiverType = typeof(InteractableOnFocusReceiver) },
            new InteractableEvent { ReceiverType = typeof(InteractableOnPressReceiver) }
        };

        public UnityEvent OnClick = new UnityEvent();

        public bool HasFocus { get; private set; }

        internal void SetFocus(bool on)
        {
            HasFocus = on;
            Receive(on ? InteractionKind.FocusOn : InteractionKind.FocusOff);
        }

        /// <summary>Every receiver in the list gets the interaction.</summary>
        internal void Receive(InteractionKind kind)
        {
            foreach (InteractableEvent interactableEvent in InteractableEvents.ToArray())
            {
                if (interactableEvent != null && interactableEvent.Receiver != null)
                {
                    interactableEvent.Receiver.Receive(kind);
                }
            }
        }

        private void OnDisable()
        {
            // a hidden or disabled Interactable loses focus without events
            HasFocus = false;
        }
    }
}
