// Stand-in for MRTK's (Mixed Reality Toolkit, HoloLens device toolkit) Interactable receivers, written from the project's calls.
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI
{
    /// <summary>
    /// What the wearer did to an Interactable; each receiver passes on the kinds it is made for.
    /// </summary>
    internal enum InteractionKind
    {
        FocusOn,
        FocusOff,
        Press,
        Release,
        TouchStart
    }

    /// <summary>
    /// Receiver of an Interactable's events. Carries all five events, so callers can reach them
    /// from <see cref="InteractableEvent.Receiver"/> without a cast.
    /// </summary>
    public abstract class ReceiverBase
    {
        public UnityEvent OnFocusOn = new UnityEvent();
        public UnityEvent OnFocusOff = new UnityEvent();
        public UnityEvent OnPress = new UnityEvent();
        public UnityEvent OnRelease = new UnityEvent();
        public UnityEvent OnTouchStart = new UnityEvent();

        /// <summary>Raises the event this receiver has for the interaction, if any.</summary>
        internal abstract void Receive(InteractionKind kind);
    }

    /// <summary>Raises OnFocusOn / OnFocusOff.</summary>
    public class InteractableOnFocusReceiver : ReceiverBase
    {
        internal override void Receive(InteractionKind kind)
        {
            if (kind == InteractionKind.FocusOn)
            {
                OnFocusOn.Invoke();
            }
            else if (kind == InteractionKind.FocusOff)
            {
                OnFocusOff.Invoke();
            }
        }
    }

    /// <summary>Raises OnPress / OnRelease.</summary>
    public class InteractableOnPressReceiver : ReceiverBase
    {
        internal override void Receive(InteractionKind kind)
        {
            if (kind == InteractionKind.Press)
            {
                OnPress.Invoke();
            }
            else if (kind == InteractionKind.Release)
            {
                OnRelease.Invoke();
            }
        }
    }

    /// <summary>Raises OnTouchStart.</summary>
    public class InteractableOnTouchReceiver : ReceiverBase
    {
        internal override void Receive(InteractionKind kind)
        {
            if (kind == InteractionKind.TouchStart)
            {
                OnTouchStart.Invoke();
            }
        }
    }
}
