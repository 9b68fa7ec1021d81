/*
 * Final report window with one complete button. Init attaches its hover, press and release
 * callbacks, and OnViewHide saves the environment movement data and clears them again. The window
 * is opened through ShowThisViewEvent, which stops the step timer and hides Intercom, and the end
 * text is set from outside through SetEndText. Releasing complete ends the operation and returns
 * to model selection.
 */
using UnityEngine;
using QFramework;
using UnityEngine.UI;
using Microsoft.MixedReality.Toolkit.UI;
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.Input;
using System;
using Cysharp.Threading.Tasks;
using Microsoft.MixedReality.Toolkit;
[RequireComponent(typeof(VallezaFramework.BaseWindowGenerateScripts))]
public class Report : VallezaFramework.BaseWindow
{
    public override void Init()
    {
        MRTKButtonListener.AddListener(_completeInteractable, _completePressableButtonHoloLens2, OnCompleteEnter, OnCompleteExit, OnCompletePressed, OnCompleteRelease);
    }
    private Image _completeSelect;

    private Image _completeNoSelect;

    private GameObject _complete;

    private Interactable _completeInteractable;

    private PressableButtonHoloLens2 _completePressableButtonHoloLens2;

    private Text _endText;

    protected override void InitView()
    {
        BindUi(ref _completeSelect, "Background/CompleteSelect ");
        BindUi(ref _completeNoSelect, "Background/CompleteNoSelect");
        BindUi(ref _complete, "Background/Complete");
        BindUi(ref _completeInteractable, "Background/Complete");
        BindUi(ref _completePressableButtonHoloLens2, "Background/Complete");
        BindUi(ref _endText, "Background/endText");
    }

    //实现原来绑定方法
    protected override void InitListener()
    {
    }


    public override void OnViewHide()
    {
        base.OnViewHide();
        //取消传送带的滚动
        ListenerFrameComponent.Instance.envMoveSceneComponent.SaveEnvMoveData();
        // RemoveListener empties every listener on these events, not just the handlers passed
        // here.
        MRTKButtonListener.RemoveListener(_completeInteractable, _completePressableButtonHoloLens2, OnCompleteEnter, OnCompleteExit, OnCompletePressed, OnCompleteRelease);
    }

    private void OnCompleteEnter()
    {
        DisPlayObj(true, _completeSelect);
        DisPlayObj(false, _completeNoSelect);
    }

    private void OnCompleteExit()
    {
        DisPlayObj(false, _completeSelect);
        DisPlayObj(true, _completeNoSelect);
    }

    private void OnCompletePressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }

    private async void OnCompleteRelease()
    {
        // A release counts only while the button still has focus or is being touched; the 245 ms
        // wait lets the unpress sound play before the view closes.
        if (_completeInteractable.HasFocus == false && _completePressableButtonHoloLens2.IsTouching == false) return;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(245);
        HideThisView();
        // EndOperation halts the step sequence, pauses the running animation and resets the three
        // valve parts before the model selection view opens.
        ListenerFrameComponent.Instance.stepControllerSceneComponent.EndOperation();
        ShowView(typeof(ModelSelect));
    }
    [AddListenerEvent]
    private void SetEndText(string text)
    {
        // Both operation modes assign the given text unchanged.
        if (ListenerFrameComponent.Instance.modelSelect.GetOperationModel() == OperationModel.InKind)
        {
            _endText.text = text;
        }
        else
        {
            _endText.text = text;
        }
    }

    [AddListenerEvent]
    private void ShowThisViewEvent()
    {
        // Stopping the timer first stalls the step controller's pending step wait, so no further
        // step advances behind the report.
        ListenerFrameComponent.Instance.stepControllerSceneComponent.StopTask();
        ShowThisView();
        HideView(typeof(Intercom));
    }
}
