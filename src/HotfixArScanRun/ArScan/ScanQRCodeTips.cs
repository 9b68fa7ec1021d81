/*
 * Prompt window shown in in-kind mode before any QR code has been scanned. Init starts QR tracking
 * through the scan component and wires the return button. As an IQRCode it receives the first-scan
 * callback, which shows the environment, anchors it to the QR code entity and moves on to
 * NormalRun. Returning stops tracking and goes back to ModelSelect; the other IQRCode callbacks
 * are empty.
 */
using Cysharp.Threading.Tasks;
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.UI;
using QFramework;
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class ScanQRCodeTips : BaseWindow, IQRCode
{
    #region 变量声明
    private Image _returnNoSelect;

    private Image _returnSelect;

    private Interactable _returnInteractable;
    private PressableButtonHoloLens2 _returnPressableButtonHoloLens2;
    public Vector3 pos;
    public Vector3 rot;
    #endregion
    public override void Init()
    {
        // Tracking starts when this view initializes and is stopped by the return button.
        ListenerFrameComponent.Instance.scanQRCodeSceneComponent.StartQRTracking();
        MRTKButtonListener.AddListener(_returnInteractable, _returnPressableButtonHoloLens2, OnReturnEnter, OnReturnExit, OnReturnPressed, OnReturnRelease);
    }

    protected override void InitView()
    {
        #region Button初始化
        BindUi(ref _returnNoSelect, "ReturnNoSelect");
        BindUi(ref _returnSelect, "ReturnSelect");
        BindUi(ref _returnInteractable, "Return");
        BindUi(ref _returnPressableButtonHoloLens2, "Return");
        #endregion
    }

    protected override void InitListener()
    {
    }

    /// <summary>
    /// 扫描到第一次
    /// </summary>
    public void FirstScan(string scanContent)
    {
        DisplayEntity(true, "Env");
        // Parenting under QRCode makes the environment follow the tracked code, as in
        // ModelSelect's in-kind path.
        GetEntity<Transform>("Env").SetParent(GetEntity<Transform>("QRCode"));
        HideThisView();
        ShowView(typeof(NormalRun));
    }

    private void OnReturnEnter()
    {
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
        // Same guard as in ModelSelect: a release after moving off the button is ignored.
        if (!_returnPressableButtonHoloLens2.IsTouching && !_returnInteractable.HasFocus) return;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));

        // Stops the tracking that Init started before going back to mode selection.
        ListenerFrameComponent.Instance.scanQRCodeSceneComponent.StopQRTracking();
        HideThisView();
        ShowView(typeof(ModelSelect));
    }

    /// <summary>
    /// 扫描到更新
    /// </summary>
    public void UpdateScan(string scanContent)
    {

    }
    /// <summary>
    /// 扫描识别状态
    /// </summary>
    public void IsRecogniszeSucceed(bool isRecogniszeSucceed)
    {
    }

    public void QRContent(string QRContent)
    {
    }

    public override void OnViewHide()
    {
        base.OnViewHide();

        // Unregisters exactly the callbacks Init added.
        MRTKButtonListener.RemoveListener(_returnInteractable, _returnPressableButtonHoloLens2, OnReturnEnter, OnReturnExit, OnReturnPressed, OnReturnRelease);
    }
}
