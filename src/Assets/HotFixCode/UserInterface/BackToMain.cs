/*
 * Runs a two-button confirmation window driven by MRTK hover, press and release callbacks.
 * InitView looks up each button's highlighted image, plain image, object, Interactable and
 * HoloLens 2 pressable by child path, and Init hands these to MRTKButtonListener, so Init depends
 * on fields InitView has filled. Confirming also swaps Intercom for ModelSelect, ends the step
 * operation and saves environment-move data.
 */
using System;
using Cysharp.Threading.Tasks;
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.UI;

 [RequireComponent(typeof(BaseWindowGenerateScripts))]
public class BackToMain : BaseWindow
{
    /// <summary>
    /// Each button has a Select image shown while hovered and a NoSelect image shown otherwise; the
    /// enter and exit handlers always set the two to opposite states.
    /// </summary>
    private Image _sureSelect;
    private Image _sureNoSelect;
    private GameObject _sure;
    private Interactable _sureInteractable;
    private PressableButtonHoloLens2 _surePressableButtonHoloLens2;
    private Image _cancelSelect;
    private Image _cancelNoSelect;
    private GameObject _cancel;
    private Interactable _cancelInteractable;
    private PressableButtonHoloLens2 _cancelPressableButtonHoloLens2;
    public override void Init()
    {
        MRTKButtonListener.AddListener(_sureInteractable, _surePressableButtonHoloLens2, OnSureEnter, OnSureExit, OnSurePressed, OnSureRelease);
        MRTKButtonListener.AddListener(_cancelInteractable, _cancelPressableButtonHoloLens2, OnCancelEnter, OnCancelExit, OnCancelPressed, OnCancelRelease);
    }

    protected override void InitView()
    {
        BindUi<Image>(ref _sureSelect, "Background/SureSelect");
        BindUi<Image>(ref _sureNoSelect, "Background/SureNoSelect");
        BindUi(ref _sure, "Background/Sure");
        // The object, Interactable and pressable for one button come from the same child path, so
        // that child must carry all three.
        BindUi<Interactable>(ref _sureInteractable, "Background/Sure");
        BindUi<PressableButtonHoloLens2>(ref _surePressableButtonHoloLens2, "Background/Sure");
        BindUi<Image>(ref _cancelSelect, "Background/CancelSelect ");
        BindUi<Image>(ref _cancelNoSelect, "Background/CancelNoSelect ");
        BindUi(ref _cancel, "Background/Cancel");
        BindUi<Interactable>(ref _cancelInteractable, "Background/Cancel");
        BindUi<PressableButtonHoloLens2>(ref _cancelPressableButtonHoloLens2, "Background/Cancel");
    }

    protected override void InitListener()
    {
    }
    private void OnSureEnter()
    {
        DisPlayObj(true, _sureSelect);
        DisPlayObj(false, _sureNoSelect);
    }

    private void OnSureExit()
    {
        DisPlayObj(false, _sureSelect);
        DisPlayObj(true, _sureNoSelect);
    }

    private void OnSurePressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }

    private async void OnSureRelease()
    {
        // A release counts only while the pointer still focuses the button or a finger still
        // touches it, so letting go after moving off the button does nothing.
        if (_sureInteractable.HasFocus || _surePressableButtonHoloLens2.IsTouching)
        {
            ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
            // The window stays up for 245 ms after the unpress sound starts, and only then is
            // anything hidden or switched.
            await UniTask.Delay(TimeSpan.FromMilliseconds(245));
            HideThisView();
            HideView(typeof(Intercom));
            ShowView(typeof(ModelSelect));
            ListenerFrameComponent.Instance.stepControllerSceneComponent.EndOperation();
            ListenerFrameComponent.Instance.envMoveSceneComponent.SaveEnvMoveData();
        }
    }

    private void OnCancelEnter()
    {
        DisPlayObj(true, _cancelSelect);
        DisPlayObj(false, _cancelNoSelect);
    }

    private void OnCancelExit()
    {
        DisPlayObj(false, _cancelSelect);
        DisPlayObj(true, _cancelNoSelect);
    }

    private void OnCancelPressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }

    private async void OnCancelRelease()
    {
        if (_cancelInteractable.HasFocus || _cancelPressableButtonHoloLens2.IsTouching)
        {
            ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
            await UniTask.Delay(TimeSpan.FromMilliseconds(245));
            HideThisView();
        }
    }
}
