/*
 * Mode-selection window with three MRTK buttons: offline, in-kind (anchored to a QR code) and
 * exit. InitView binds images and button components by child name. Init registers hover, press and
 * release handlers and hides the "Env" entity, and OnViewHide unregisters the same handlers. Each
 * button swaps a selected and an unselected image on focus enter and exit and plays a press sound
 * on press. On release it waits 245 ms before switching views. The chosen mode is kept in
 * operationModel and read back through GetOperationModel.
 */
using Cysharp.Threading.Tasks;
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.UI;
using QFramework;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class ModelSelect : BaseWindow
{
    #region 变量声明
    private Image _offlineUnSelect;

    private Image _offlineSelect;

    private GameObject _offline;

    private Interactable _offlineInteractable;
    private PressableButtonHoloLens2 _offlinePressableButtonHoloLens2;

    private Image _inKindUnSelect;

    private Image _inKindSelect;

    private GameObject _inKind;

    private Interactable _inKindInteractable;
    private PressableButtonHoloLens2 _inKindPressableButtonHoloLens2;
    private GameObject _exit;

    private Interactable _exitInteractable;
    private PressableButtonHoloLens2 _exitPressableButtonHoloLens2;

    private Image _exitNoSelect;

    private Image _exitSelect;

    /// <summary>
    /// 操作模式
    /// </summary>
    public OperationModel operationModel;

    #endregion
    public override void Init()
    {
        // Callback order is enter, exit, pressed, released; OnViewHide passes the identical set to
        // RemoveListener.
        MRTKButtonListener.AddListener(_offlineInteractable, _offlinePressableButtonHoloLens2, OnOfflineEnter, OnOfflineExit, OnOfflinePressed, OnOfflineRelease);

        MRTKButtonListener.AddListener(_inKindInteractable, _inKindPressableButtonHoloLens2, OnInKindEnter, OnInKindExit, OnInKindPressed, OnInKindRelease);

        MRTKButtonListener.AddListener(_exitInteractable, _exitPressableButtonHoloLens2, OnExitEnter, OnExitExit, OnExitPressed, OnExitRelease);

        // Hides the environment while a mode is chosen; ScanQRCodeTips.FirstScan is where it is
        // shown again after a first scan.
        DisplayEntity(false, "Env");
    }

    private void OnOfflineEnter()
    {
        DisPlayObj(true, _offlineSelect);
        DisPlayObj(false, _offlineUnSelect);
    }

    private void OnOfflineExit()
    {
        DisPlayObj(false, _offlineSelect);
        DisPlayObj(true, _offlineUnSelect);
    }

    private void OnOfflinePressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }
    private async void OnOfflineRelease()
    {
        // A release counts only if the finger is still touching or the button still has focus;
        // releasing after moving off the button does nothing.
        if (!_offlinePressableButtonHoloLens2.IsTouching && !_offlineInteractable.HasFocus) return;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        // The view switch happens 245 ms after the unpress sound starts.
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        operationModel = OperationModel.Offline;
        HideThisView();
        ShowView(typeof(NormalRun));
        // Detaching Env to the scene root keeps it fixed in world space instead of following the
        // QR code, the opposite of the in-kind path.
        GetEntity<Transform>("Env").SetParent(null);
        // Called in both mode paths, after Env's parent has been set.
        ListenerFrameComponent.Instance.envMoveSceneComponent.SetEnvMoveData();
        DisplayEntity(true, "dexcj");
    }



    private void OnInKindEnter()
    {
        DisPlayObj(true, _inKindSelect);
        DisPlayObj(false, _inKindUnSelect);
    }

    private void OnInKindExit()
    {
        DisPlayObj(false, _inKindSelect);
        DisPlayObj(true, _inKindUnSelect);
    }

    private void OnInKindPressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }
    private async void OnInKindRelease()
    {
        if (!_inKindPressableButtonHoloLens2.IsTouching && !_inKindInteractable.HasFocus) return;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        operationModel = OperationModel.InKind;

        // Parenting Env under the tracked QRCode entity makes the environment follow the code's
        // pose.
        GetEntity<Transform>("Env").SetParent(GetEntity<Transform>("QRCode"));
        HideThisView();
        DisplayEntity(false, "dexcj");
        // If no code has been recognized yet, the tips view starts tracking and waits for the
        // first scan; otherwise the existing anchor is reused and NormalRun opens directly.
        if (!ListenerFrameComponent.Instance.scanQRCodeSceneComponent.GetIsFirstScan())
        {
            ShowView(typeof(ScanQRCodeTips));
        }
        else
        {
            ShowView(typeof(NormalRun));
        }
        ListenerFrameComponent.Instance.envMoveSceneComponent.SetEnvMoveData();
    }



    private void OnExitEnter()
    {
        DisPlayObj(true, _exitSelect);
        DisPlayObj(false, _exitNoSelect);
    }

    private void OnExitExit()
    {
        DisPlayObj(false, _exitSelect);
        DisPlayObj(true, _exitNoSelect);
    }

    private void OnExitPressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }
    private async void OnExitRelease()
    {
        if (!_exitPressableButtonHoloLens2.IsTouching && !_exitInteractable.HasFocus) return;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        // Exit opens the ExitSure confirmation without hiding this view.
        ShowView(typeof(ExitSure));
    }

    /// <summary>
    /// 获取当前模式
    /// </summary>
    [AddListenerEvent]
    private OperationModel GetOperationModel()
    {
        // Returns the mode of the last accepted release; before any release it is the field's
        // default value.
        return operationModel;
    }

    protected override void InitView()
    {
        #region Button初始化
        // Init uses every field bound here, so InitView must have run before it.
        BindUi(ref _offlineUnSelect, "OfflineUnSelect");
        BindUi(ref _offlineSelect, "OfflineSelect");
        // "Offline" is bound three times to get its GameObject, Interactable and
        // PressableButtonHoloLens2 from the same child; "InKind" and "Exit" follow the same
        // pattern.
        BindUi(ref _offline, "Offline");
        BindUi(ref _offlineInteractable, "Offline");
        BindUi(ref _offlinePressableButtonHoloLens2, "Offline");

        BindUi(ref _inKindUnSelect, "InKindUnSelect");
        BindUi(ref _inKindSelect, "InKindSelect");
        BindUi(ref _inKind, "InKind");
        BindUi(ref _inKindInteractable, "InKind");
        BindUi(ref _inKindPressableButtonHoloLens2, "InKind");


        BindUi(ref _exit, "Exit");
        BindUi(ref _exitInteractable, "Exit");
        BindUi(ref _exitPressableButtonHoloLens2, "Exit");
        BindUi(ref _exitNoSelect, "ExitNoSelect");
        BindUi(ref _exitSelect, "ExitSelect");

        #endregion
    }

    protected override void InitListener()
    {
    }

    public override void OnViewHide()
    {
        base.OnViewHide();

        // Mirrors Init: each AddListener there has a matching RemoveListener here with the same
        // arguments.
        MRTKButtonListener.RemoveListener(_offlineInteractable, _offlinePressableButtonHoloLens2, OnOfflineEnter, OnOfflineExit, OnOfflinePressed, OnOfflineRelease);
        MRTKButtonListener.RemoveListener(_inKindInteractable, _inKindPressableButtonHoloLens2, OnInKindEnter, OnInKindExit, OnInKindPressed, OnInKindRelease);
        MRTKButtonListener.RemoveListener(_exitInteractable, _exitPressableButtonHoloLens2, OnExitEnter, OnExitExit, OnExitPressed, OnExitRelease);
    }
}
