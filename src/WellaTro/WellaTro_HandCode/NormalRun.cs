/*
 * Window that types out an intro text character by character and then shows two buttons: return
 * goes back to the model selection view, and confirm starts the operation run and opens the
 * Intercom view. Init registers the button callbacks through MRTKButtonListener, starts the typing
 * and shows the "Env" entity; InitView must have bound the fields first, because the callbacks and
 * the coroutine read them. A release is ignored unless the button still has focus or is touched,
 * and a 245 ms delay lets the unpress sound play before the views swap.
 */
using UnityEngine;
using QFramework;
using UnityEngine.UI;
using System.Collections;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine.Events;
using VallezaFramework;
using Cysharp.Threading.Tasks;
using System;
[RequireComponent(typeof(VallezaFramework.BaseWindowGenerateScripts))]
public class NormalRun : VallezaFramework.BaseWindow
{
    public override void Init()
    {
        // The confirm button is given OnReturnPressed as its press callback; that handler only
        // plays the press sound, so both buttons share it.
        MRTKButtonListener.AddListener(_returnInteractable, _returnPressableButtonHoloLens2, OnReturnEnter, OnReturnExit, OnReturnPressed, OnReturnRelease);
        MRTKButtonListener.AddListener(_sureInteractable, _surePressableButtonHoloLens2, OnSureEnter, OnSureExit, OnReturnPressed, OnSureRelease);
        Step1Start();
        DisplayEntity(true, "Env");
    }
    private Text _showText;

    private GameObject _btn;

    private Image _sureSelect;

    private Image _sureNoSelect;

    private GameObject _sure;

    private Interactable _sureInteractable;

    private PressableButtonHoloLens2 _surePressableButtonHoloLens2;

    private Image _returnSelect;

    private Image _returnNoSelect;

    private GameObject _return;

    private Interactable _returnInteractable;

    private PressableButtonHoloLens2 _returnPressableButtonHoloLens2;

    protected override void InitView()
    {
        // Each field is looked up by its path under the window; the confirm and return buttons
        // each bind a GameObject, an Interactable and a pressable button from the same node.
        BindUi(ref _showText, "Background/ShowText");
        BindUi(ref _btn, "Background/Btn");
        BindUi(ref _sureSelect, "Background/Btn/SureSelect");
        BindUi(ref _sureNoSelect, "Background/Btn/SureNoSelect");
        BindUi(ref _sure, "Background/Btn/Sure");
        BindUi(ref _sureInteractable, "Background/Btn/Sure");
        BindUi(ref _surePressableButtonHoloLens2, "Background/Btn/Sure");
        BindUi(ref _returnSelect, "Background/Btn/ReturnSelect");
        BindUi(ref _returnNoSelect, "Background/Btn/ReturnNoSelect");
        BindUi(ref _return, "Background/Btn/Return");
        BindUi(ref _returnInteractable, "Background/Btn/Return");
        BindUi(ref _returnPressableButtonHoloLens2, "Background/Btn/Return");
    }

    //实现原来绑定方法
    protected override void InitListener()
    {
    }

    private void OnReturnEnter()
    {
        // Hover shows the highlighted image and hides the plain one; OnReturnExit reverses this.
        DisPlayObj(true, _returnSelect);
        DisPlayObj(false, _returnNoSelect);
    }

    private void OnReturnExit()
    {
        DisPlayObj(false, _returnSelect);
        DisPlayObj(true, _returnNoSelect);
    }

    private void OnReturnPressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }

    private async void OnReturnRelease()
    {
        // Only a release while the pointer still focuses the button or a finger still touches it
        // counts; dragging off before releasing does nothing.
        if (_returnInteractable.HasFocus == false && _returnPressableButtonHoloLens2.IsTouching == false) return;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(245);
        HideThisView();
        ShowView(typeof(ModelSelect));
        //取消传送带的滚动
        ListenerFrameComponent.Instance.envMoveSceneComponent.SaveEnvMoveData();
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

    private async void OnSureRelease()
    {
        if (_sureInteractable.HasFocus == false && _surePressableButtonHoloLens2.IsTouching == false) return;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(245);
        HideThisView();
        //开始反应器正常运行
        ListenerFrameComponent.Instance.stepControllerSceneComponent.StartOperation();
        ShowView(typeof(Intercom));
    }

    public override void OnViewHide()
    {
        base.OnViewHide();
        //清楚监听
        ((InteractableOnFocusReceiver)_returnInteractable.InteractableEvents[0].Receiver).OnFocusOn.RemoveListener(OnReturnEnter);
        ((InteractableOnFocusReceiver)_returnInteractable.InteractableEvents[0].Receiver).OnFocusOff.RemoveListener(OnReturnExit);
        ((InteractableOnPressReceiver)_returnInteractable.InteractableEvents[1].Receiver).OnPress.RemoveListener(OnReturnPressed);
        ((InteractableOnPressReceiver)_returnInteractable.InteractableEvents[1].Receiver).OnRelease.RemoveListener(OnReturnRelease);
        _returnPressableButtonHoloLens2.ButtonPressed.RemoveListener(OnReturnPressed);
        _returnPressableButtonHoloLens2.ButtonReleased.RemoveListener(OnReturnRelease);
    }

    #region 小于三步骤需要点击确认按钮进行下一步
    private Coroutine showTextCoroutine = null;
    public void Step1Start()
    {
        _showText.text = "";
        DisPlayObj(false, _btn);
        // Stopping a running typer first keeps two coroutines from appending to the same text at
        // once.
        if (showTextCoroutine != null) StopCoroutine(showTextCoroutine);
        showTextCoroutine = StartCoroutine(ShowText());
    }

    IEnumerator ShowText()
    {
        // Two audio sources play together: the parent's for the typing sound and the text's own
        // for the narration; only the typing sound is stopped when the text is complete.
        AudioSource bigAudioSource = _showText.transform.parent.GetComponent<AudioSource>();//放大的声音
        AudioSource audioSource = _showText.GetComponent<AudioSource>();
        AudioFrameComponent.Instance.PlayEffectAudio("打字", bigAudioSource);
        AudioFrameComponent.Instance.PlayEffectAudio("00旁白", audioSource);
        string content = "\u2003\u2003丁二烯抽提装置炔烃闪蒸系统C4炔烃收集罐D106顶部管道法兰处发生泄漏，泄漏的炔烃不凝气因静电被引燃发生闪爆起火，被正在巡检的外操员发现。(点击确认按钮开始安全演练)";
        _showText.text = "";

        //保留空位
        for (int i = 0; i < content.Length; i++)
        {
            // Just before the bracketed prompt, a run of spaces is inserted and typing pauses 1.45
            // s, setting the prompt apart from the body text.
            if (content[i]=='(') 
            {
                _showText.text += " \u2003\u2003\u2003    \u2003\u2003\u2003\u2003";
                yield return new WaitForSeconds(1.45f);
            }
            _showText.text += content[i];
            // Each character takes 0.145 s, so a 100-character text takes about 14.5 s plus the
            // 1.45 s pause.
            yield return new WaitForSeconds(0.145f);
        }
        AudioFrameComponent.Instance.StopEffectAudio(bigAudioSource);
        // The buttons stay hidden until typing ends, so neither can be pressed early.
        DisPlayObj(true, _btn);

    }
    #endregion
    private void Update() {
    }
}
