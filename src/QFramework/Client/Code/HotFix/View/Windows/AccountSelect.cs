/*
 * Each time the window is shown, Init wires the Return button and clones the AccountItem template
 * under Content, once per entry in accounts, labelled with the account's name. Releasing an
 * account item plays the release sound, waits 245 ms, sends its userName and password to Login
 * through the listener hub, then swaps this window for Login. Return makes the same swap without
 * data. BaseWindow runs InitView before the first Init, so the bound fields are set by then.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 账号选择：列出给定的账号，选中的账号填入登录界面
/// </summary>
[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class AccountSelect : BaseWindow
{
    #region 变量声明
    /// <summary>
    /// 可选择的账号
    /// </summary>
    public List<LoginData> accounts = new List<LoginData>();

    /// <summary>
    /// Parent of the cloned items; all of its children are destroyed on hide.
    /// </summary>
    private GameObject _content;

    /// <summary>
    /// Template for the items. Each clone is switched on, so the template itself can stay inactive.
    /// </summary>
    private GameObject _accountItem;

    /// <summary>
    /// ReturnSelect is shown while Return has focus, and this image is shown otherwise.
    /// </summary>
    private Image _returnNoSelect;

    private Image _returnSelect;

    /// <summary>
    /// Both Return fields are bound from the same Return child.
    /// </summary>
    private Interactable _returnInteractable;
    private PressableButtonHoloLens2 _returnPressableButtonHoloLens2;
    #endregion
    public override void Init()
    {
        MRTKButtonListener.AddListener(_returnInteractable, _returnPressableButtonHoloLens2, OnReturnEnter, OnReturnExit, OnReturnPressed, OnReturnRelease);
        foreach (LoginData account in accounts)
        {
            GameObject item = Instantiate(_accountItem, _content.transform);
            item.SetActive(true);
            item.GetComponentInChildren<TextMeshProUGUI>().text = account.name;
            Interactable interactable = item.GetComponent<Interactable>();
            PressableButtonHoloLens2 pressableButtonHoloLens2 = item.GetComponent<PressableButtonHoloLens2>();
            // Items get only press and release handlers. The lambda captures this item's own
            // interactable, button and account, because foreach gives each pass a fresh variable.
            MRTKButtonListener.AddListener(interactable, pressableButtonHoloLens2, null, null, OnReturnPressed,
                () => OnAccountRelease(interactable, pressableButtonHoloLens2, account));
        }
    }

    protected override void InitView()
    {
        #region Button初始化
        BindUi(ref _content, "Content");
        BindUi(ref _accountItem, "AccountItem");
        BindUi(ref _returnNoSelect, "ReturnNoSelect");
        BindUi(ref _returnSelect, "ReturnSelect");
        BindUi(ref _returnInteractable, "Return");
        BindUi(ref _returnPressableButtonHoloLens2, "Return");
        #endregion
    }

    protected override void InitListener()
    {
    }

    private async void OnAccountRelease(Interactable interactable, PressableButtonHoloLens2 pressableButtonHoloLens2, LoginData account)
    {
        // A release counts only while the button is still touched or still has focus, so letting
        // go after moving away does nothing.
        if (!pressableButtonHoloLens2.IsTouching && !interactable.HasFocus) return;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        ListenerFrameComponent.Instance.login.SetAccountData(account.userName, account.password);
        // Hiding runs OnViewHide, which destroys the items, before Login is shown.
        HideThisView();
        ShowView(typeof(Login));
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
        if (!_returnPressableButtonHoloLens2.IsTouching && !_returnInteractable.HasFocus) return;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        HideThisView();
        ShowView(typeof(Login));
    }

    public override void OnViewHide()
    {
        base.OnViewHide();

        // Init adds these handlers on every show, so removing them on each hide keeps one set per
        // showing.
        MRTKButtonListener.RemoveListener(_returnInteractable, _returnPressableButtonHoloLens2, OnReturnEnter, OnReturnExit, OnReturnPressed, OnReturnRelease);
        foreach (Transform item in _content.transform)
        {
            Destroy(item.gameObject);
        }
    }
}
