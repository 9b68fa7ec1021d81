/*
 * Wires caller-supplied callbacks to an MRTK button's focus and press events, and clears them
 * again. Both methods assume the Interactable's first event entry holds a focus receiver and its
 * second a press receiver; the casts fail otherwise. Press and release callbacks go to the
 * Interactable receivers and also, when a PressableButtonHoloLens2 is given, to its events, so a
 * far-pointer click and a direct finger press reach the same handler.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Events;
public class MRTKButtonListener
{
    public static void AddListener(Interactable interactable, PressableButtonHoloLens2 pressableButtonHoloLens2, UnityAction OnEnter = null, UnityAction OnExit = null, UnityAction OnPressed = null, UnityAction OnRelease = null)
    {
        // An inactive button object is switched on for the duration and switched back off at the
        // end, so the caller's active state is kept.
        bool state = interactable.gameObject.activeSelf;
        if (!state) interactable.gameObject.SetActive(true);
        // Each non-null callback replaces every listener on its event rather than adding to them,
        // so calling this twice with the same handlers leaves one registration, not two.
        if(OnEnter!=null)
        {
            ((InteractableOnFocusReceiver)interactable.InteractableEvents[0].Receiver).OnFocusOn.RemoveAllListeners();
            ((InteractableOnFocusReceiver)interactable.InteractableEvents[0].Receiver).OnFocusOn.AddListener(OnEnter);
        }
        if (OnExit != null)
        {
            ((InteractableOnFocusReceiver)interactable.InteractableEvents[0].Receiver).OnFocusOff.RemoveAllListeners();
            ((InteractableOnFocusReceiver)interactable.InteractableEvents[0].Receiver).OnFocusOff.AddListener(OnExit);
        }
        if (OnPressed != null)
        {
            ((InteractableOnPressReceiver)interactable.InteractableEvents[1].Receiver).OnPress.RemoveAllListeners();
            ((InteractableOnPressReceiver)interactable.InteractableEvents[1].Receiver).OnPress.AddListener(OnPressed);
        }
        if (OnRelease != null)
        {
            ((InteractableOnPressReceiver)interactable.InteractableEvents[1].Receiver).OnRelease.RemoveAllListeners();
            ((InteractableOnPressReceiver)interactable.InteractableEvents[1].Receiver).OnRelease.AddListener(OnRelease);
        }
        // A null pressable button skips only this part; the Interactable receivers are still set.
        if (pressableButtonHoloLens2 != null)
        {
            if (OnPressed != null)
            {
                pressableButtonHoloLens2.ButtonPressed.RemoveAllListeners();
                pressableButtonHoloLens2.ButtonPressed.AddListener(OnPressed);
            }
            if (OnRelease != null)
            {
                pressableButtonHoloLens2.ButtonReleased.RemoveAllListeners();
                pressableButtonHoloLens2.ButtonReleased.AddListener(OnRelease);
            }
        }
        if (!state) interactable.gameObject.SetActive(false);
    }
    /// <summary>
    /// Clears by event, not by delegate: a non-null argument only selects which event is emptied,
    /// and all listeners on it are removed, including ones other code added.
    /// </summary>
    public static void RemoveListener(Interactable interactable, PressableButtonHoloLens2 pressableButtonHoloLens2, UnityAction OnEnter = null, UnityAction OnExit = null, UnityAction OnPressed = null, UnityAction OnRelease = null)
    {
        bool state = interactable.gameObject.activeSelf;
        if (!state) interactable.gameObject.SetActive(true);
        if (OnEnter != null)
        {
            ((InteractableOnFocusReceiver)interactable.InteractableEvents[0].Receiver).OnFocusOn.RemoveAllListeners();
        }
        if (OnExit != null)
        {
            ((InteractableOnFocusReceiver)interactable.InteractableEvents[0].Receiver).OnFocusOff.RemoveAllListeners();
        }
        if (OnPressed != null)
        {
            ((InteractableOnPressReceiver)interactable.InteractableEvents[1].Receiver).OnPress.RemoveAllListeners();
        }
        if (OnRelease != null)
        {
            ((InteractableOnPressReceiver)interactable.InteractableEvents[1].Receiver).OnRelease.RemoveAllListeners();
        }
        if (pressableButtonHoloLens2 != null)
        {
            if (OnPressed != null)
            {
                pressableButtonHoloLens2.ButtonPressed.RemoveAllListeners();
            }
            if (OnRelease != null)
            {
                pressableButtonHoloLens2.ButtonReleased.RemoveAllListeners();
            }
        }
        if (!state) interactable.gameObject.SetActive(false);
    }
}
