// Host-side device API (not MRTK's), beside the stand-in for MRTK (HoloLens device toolkit): plays in what the wearer does.
using System;
using System.Threading;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using QRTracking;
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit
{
    /// <summary>
    /// The HoloLens wearer's gaze, air-tap, touch, palm and QR codes seen, played in by the host.
    /// Targets that are destroyed, disabled or on an inactive object get nothing.
    /// Exceptions thrown by listeners are logged, as when MRTK raises them in its update.
    /// </summary>
    public static class Wearer
    {
        /// <summary>Focus on/off: HasFocus, then the receivers' OnFocusOn/OnFocusOff (only when focus changes).</summary>
        public static void Gaze(Interactable target, bool on)
        {
            if (!IsLive(target) || target.HasFocus == on)
            {
                return;
            }
            Play(() => target.SetFocus(on));
        }

        /// <summary>Air-tap down: the receivers' OnPress.</summary>
        public static void AirTapPress(Interactable target)
        {
            if (!IsLive(target))
            {
                return;
            }
            Play(() => target.Receive(InteractionKind.Press));
        }

        /// <summary>Air-tap up: the receivers' OnRelease, then OnClick.</summary>
        public static void AirTapRelease(Interactable target)
        {
            if (!IsLive(target))
            {
                return;
            }
            Play(() => target.Receive(InteractionKind.Release));
            if (IsLive(target))
            {
                Play(() => target.OnClick.Invoke());
            }
        }

        /// <summary>Finger touches a pressable button: the receivers' OnTouchStart.</summary>
        public static void TouchStart(Interactable target)
        {
            if (!IsLive(target))
            {
                return;
            }
            Play(() => target.Receive(InteractionKind.TouchStart));
        }

        /// <summary>
        /// Finger pushes (down) or lets go of (up) a pressable button. Down: IsTouching, then ButtonPressed.
        /// Up: ButtonReleased while IsTouching is still true, then IsTouching false.
        /// </summary>
        public static void Touch(PressableButtonHoloLens2 button, bool down)
        {
            if (!IsLive(button) || button.IsTouching == down)
            {
                return;
            }
            if (down)
            {
                button.IsTouching = true;
                Play(() => button.ButtonPressed.Invoke());
            }
            else
            {
                Play(() => button.ButtonReleased.Invoke());
                if (button != null)
                {
                    button.IsTouching = false;
                }
            }
        }

        /// <summary>Palm up: OnFirstHandDetected; palm down: OnLastHandLost (only when it changes).</summary>
        public static void Palm(HandConstraintPalmUp menu, bool up)
        {
            if (!IsLive(menu) || menu.PalmUp == up)
            {
                return;
            }
            menu.PalmUp = up;
            UnityEvent raised = up ? menu.OnFirstHandDetected : menu.OnLastHandLost;
            Play(() => raised.Invoke());
        }

        /// <summary>A QR code with this content seen at this pose; nothing unless QRCodesManager is tracking.</summary>
        public static void SeeQRCode(string content, Vector3 position, Quaternion rotation)
        {
            QRCodesManager manager = QRCodesManager.Instance;
            if (manager == null || !manager.IsTracking)
            {
                return;
            }
            Play(() => manager.See(content, position, rotation));
        }

        private static bool IsLive(Behaviour behaviour)
        {
            return behaviour != null && behaviour.isActiveAndEnabled;
        }

        /// <summary>Runs on the engine's context (so async handlers continue on the loop); logs exceptions.</summary>
        private static void Play(Action action)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Engine.Context);
            try
            {
                action();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }
    }
}
