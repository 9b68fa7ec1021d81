/*
 * Runs a login panel with account and password fields and three buttons: log in, choose an
 * account, and exit. Init wires each button twice: through the Interactable's focus and press
 * receivers, and through the PressableButtonHoloLens2 events. OnViewHide removes those button
 * handlers. Hover handlers swap a selected and an unselected image, and press handlers play a
 * sound. Release handlers act only while the button is still focused or touched. A successful
 * login hides this view, opens ModelSelect and then starts the experiment through
 * CloudPlatformSceneComponent; empty fields or a failed login put text in _errorContent.
 */
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class Login : BaseWindow
{
    private TMP_InputField _account;
    private TMP_InputField _password;
    private Image _loginNoSelect;
    private Image _loginSelect;
    private Image _accountSelectionNoSelect;
    private Image _accountSelectionSelect;
    private GameObject _login;
    private Interactable _loginInteractable;
    private PressableButtonHoloLens2 _loginPressableButtonHoloLens2;
    private GameObject _accountSelection;
    private Interactable _accountSelectionInteractable;
    private PressableButtonHoloLens2 _accountSelectionPressableButtonHoloLens2;
    private TextMeshProUGUI _errorContent;
    private Image _exitNoSelect;
    private Image _exitSelect;
    private GameObject _exit;
    private Interactable _exitInteractable;
    private PressableButtonHoloLens2 _exitPressableButtonHoloLens2;
    private GameObject _accountTrigger;
    private Interactable _accountTriggerInteractable;
    private GameObject _passwordTrigger;
    private Interactable _passwordTriggerInteractable;

    public override void Init()
    {
        // Each trigger object forwards its click to Select on the matching input field, which
        // moves input focus there.
        _accountTriggerInteractable.OnClick.AddListener(OnAccountTriggerClick);
        _passwordTriggerInteractable.OnClick.AddListener(OnPasswordTriggerClick);
        #region Button监听添加
        ((InteractableOnFocusReceiver)_loginInteractable.InteractableEvents[0].Receiver).OnFocusOn.AddListener(OnLoginEnter);
        ((InteractableOnFocusReceiver)_loginInteractable.InteractableEvents[0].Receiver).OnFocusOff.AddListener(OnLoginExit);
        ((InteractableOnPressReceiver)_loginInteractable.InteractableEvents[1].Receiver).OnPress.AddListener(OnLoginPressed);
        ((InteractableOnPressReceiver)_loginInteractable.InteractableEvents[1].Receiver).OnRelease.AddListener(OnLoginRelease);
        // The casts above take InteractableEvents index 0 as a focus receiver and index 1 as a
        // press receiver, so the Interactable must list them in that order or the casts throw
        // InvalidCastException. The HoloLens 2 button events here feed the same press and release
        // handlers.
        _loginPressableButtonHoloLens2.ButtonPressed.AddListener(OnLoginPressed);
        _loginPressableButtonHoloLens2.ButtonReleased.AddListener(OnLoginRelease);

        ((InteractableOnFocusReceiver)_accountSelectionInteractable.InteractableEvents[0].Receiver).OnFocusOn.AddListener(OnAccountSelectionEnter);
        ((InteractableOnFocusReceiver)_accountSelectionInteractable.InteractableEvents[0].Receiver).OnFocusOff.AddListener(OnAccountSelectionExit);
        ((InteractableOnPressReceiver)_accountSelectionInteractable.InteractableEvents[1].Receiver).OnPress.AddListener(OnAccountSelectionPressed);
        ((InteractableOnPressReceiver)_accountSelectionInteractable.InteractableEvents[1].Receiver).OnRelease.AddListener(OnAccountSelectionRelease);
        // Same double wiring as the login button, so a press from either source reaches one
        // handler.
        _accountSelectionPressableButtonHoloLens2.ButtonPressed.AddListener(OnAccountSelectionPressed);
        _accountSelectionPressableButtonHoloLens2.ButtonReleased.AddListener(OnAccountSelectionRelease);

        ((InteractableOnFocusReceiver)_exitInteractable.InteractableEvents[0].Receiver).OnFocusOn.AddListener(OnExitEnter);
        ((InteractableOnFocusReceiver)_exitInteractable.InteractableEvents[0].Receiver).OnFocusOff.AddListener(OnExitExit);
        ((InteractableOnPressReceiver)_exitInteractable.InteractableEvents[1].Receiver).OnPress.AddListener(OnExitPressed);
        ((InteractableOnPressReceiver)_exitInteractable.InteractableEvents[1].Receiver).OnRelease.AddListener(OnExitRelease);
        _exitPressableButtonHoloLens2.ButtonPressed.AddListener(OnExitPressed);
        _exitPressableButtonHoloLens2.ButtonReleased.AddListener(OnExitRelease);
        #endregion
    }
    private void OnAccountTriggerClick()
    {
        _account.Select();
    }
    private void OnPasswordTriggerClick()
    {
        _password.Select();
    }


    [AddListenerEvent]
    private void SetAccountData(string account, string password)
    {
        _account.text = account;
        _password.text = password;
    }

    #region 按钮监听
    private void OnLoginEnter()
    {
        DisPlayObj(true, _loginSelect);
        DisPlayObj(false, _loginNoSelect);
    }
    private void OnLoginExit()
    {
        DisPlayObj(false, _loginSelect);
        DisPlayObj(true, _loginNoSelect);
    }
    private void OnLoginPressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }
    /// <summary>
    /// True while a login request is awaited; OnLoginRelease returns early meanwhile, so repeated
    /// releases cannot send a second request.
    /// </summary>
    private bool waitMessage;
    private async void OnLoginRelease()
    {
        // Only a release that happens while the button is still touched or focused counts.
        if (!_loginPressableButtonHoloLens2.IsTouching && !_loginInteractable.HasFocus)
        {
            return;
        }
        if (waitMessage)
        {
            return;
        }
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        // Either field empty shows an error and sends nothing; the unpress sound has already
        // played by this point.
        if (_account.text == "" || _password.text == "")
        {
            DisPlayObj(true, _errorContent);
            _errorContent.text = "账号和密码不能为空";
            return;
        }
        // Hides any earlier error before the request goes out.
        DisPlayObj(false, _errorContent);
        waitMessage = true;
        // The flag is held across the await and cleared as soon as a result returns, whatever it
        // says.
        var loginResult = await CloudPlatformSceneComponent.instance.OnLogin(_account.text, _password.text);
        waitMessage = false;
        // success arrives as text and goes through bool.Parse, so it must read True or False in
        // any letter case.
        if (!bool.Parse(loginResult.success))
        {
            DisPlayObj(true, _errorContent);
            _errorContent.text = loginResult.message;
        }
        else
        {
            // The view switches to ModelSelect before StartExperiment is awaited, so the switch
            // does not wait for it.
            HideThisView();
            ShowView(typeof(ModelSelect));
            await CloudPlatformSceneComponent.instance.StartExperiment();
        }
    }
    private void OnAccountSelectionEnter()
    {
        DisPlayObj(true, _accountSelectionSelect);
        DisPlayObj(false, _accountSelectionNoSelect);
    }
    private void OnAccountSelectionExit()
    {
        DisPlayObj(false, _accountSelectionSelect);
        DisPlayObj(true, _accountSelectionNoSelect);
    }
    private void OnAccountSelectionPressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }
    private void OnAccountSelectionRelease()
    {
        // Same still-touched-or-focused rule as the login release.
        if (!_accountSelectionPressableButtonHoloLens2.IsTouching && !_accountSelectionInteractable.HasFocus)
        {
            return;
        }
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        // Hides this view before AccountSelect is shown, so only one of them is visible.
        HideThisView();
        ShowView(typeof(AccountSelect));
    }
    private void OnExitEnter()
    {
        // While the ExitSure view is shown, hovering the exit button leaves its images as they
        // were.
        if (GetViewState(typeof(ExitSure)))
        {
            return;
        }
        DisPlayObj(true, _exitSelect);
        DisPlayObj(false, _exitNoSelect);
    }
    private void OnExitExit()
    {
        // Mirrors OnExitEnter, so the highlight stays frozen while ExitSure is open.
        if (GetViewState(typeof(ExitSure)))
        {
            return;
        }
        DisPlayObj(false, _exitSelect);
        DisPlayObj(true, _exitNoSelect);
    }
    private void OnExitPressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }
    private void OnExitRelease()
    {
        // Opens no second ExitSure while one is already showing, and ignores a release away from
        // the button.
        if (GetViewState(typeof(ExitSure)) || (!_exitPressableButtonHoloLens2.IsTouching && !_exitInteractable.HasFocus))
        {
            return;
        }
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        // This view stays visible beneath ExitSure; it is not hidden here.
        ShowView(typeof(ExitSure));
    }
    #endregion

	//自动绑定的范例【勿删，改自动生成的几个接口】
    protected override void InitView()
    {
        // Each path names a child of the window; Login, AccountSelection and Exit are each bound
        // three times from one node, as object, Interactable and PressableButtonHoloLens2.
        BindUi(ref _account, "Account");
        BindUi(ref _password, "Password");
        BindUi(ref _loginNoSelect, "LoginNoSelect");
        BindUi(ref _loginSelect, "LoginSelect");
        BindUi(ref _accountSelectionNoSelect, "AccountSelectionNoSelect");
        BindUi(ref _accountSelectionSelect, "AccountSelectionSelect");
        BindUi(ref _login, "Login");
        BindUi(ref _loginInteractable, "Login");
        BindUi(ref _loginPressableButtonHoloLens2, "Login");
        BindUi(ref _accountSelection, "AccountSelection");
        BindUi(ref _accountSelectionInteractable, "AccountSelection");
        BindUi(ref _accountSelectionPressableButtonHoloLens2, "AccountSelection");
        BindUi(ref _errorContent, "ErrorContent");
        BindUi(ref _exitNoSelect, "ExitNoSelect");
        BindUi(ref _exitSelect, "ExitSelect");
        BindUi(ref _exit, "Exit");
        BindUi(ref _exitInteractable, "Exit");
        BindUi(ref _exitPressableButtonHoloLens2, "Exit");
        BindUi(ref _accountTrigger, "AccountTrigger");
        // The triggers are bound as Interactables so Init can attach to their OnClick.
        BindUi(ref _accountTriggerInteractable, "AccountTrigger");
        BindUi(ref _passwordTrigger, "PasswordTrigger");
        BindUi(ref _passwordTriggerInteractable, "PasswordTrigger");
    }

    protected override void InitListener()
    {
    }

    public override void OnViewHide()
    {
        // Afterwards each button handler Init added is removed from both the receivers and the
        // HoloLens 2 events; the account and password trigger listeners stay attached.
        base.OnViewHide();
        #region Button监听添加
        ((InteractableOnFocusReceiver)_loginInteractable.InteractableEvents[0].Receiver).OnFocusOn.RemoveListener(OnLoginEnter);
        ((InteractableOnFocusReceiver)_loginInteractable.InteractableEvents[0].Receiver).OnFocusOff.RemoveListener(OnLoginExit);
        ((InteractableOnPressReceiver)_loginInteractable.InteractableEvents[1].Receiver).OnPress.RemoveListener(OnLoginPressed);
        ((InteractableOnPressReceiver)_loginInteractable.InteractableEvents[1].Receiver).OnRelease.RemoveListener(OnLoginRelease);
        _loginPressableButtonHoloLens2.ButtonPressed.RemoveListener(OnLoginPressed);
        _loginPressableButtonHoloLens2.ButtonReleased.RemoveListener(OnLoginRelease);

        ((InteractableOnFocusReceiver)_accountSelectionInteractable.InteractableEvents[0].Receiver).OnFocusOn.RemoveListener(OnAccountSelectionEnter);
        ((InteractableOnFocusReceiver)_accountSelectionInteractable.InteractableEvents[0].Receiver).OnFocusOff.RemoveListener(OnAccountSelectionExit);
        ((InteractableOnPressReceiver)_accountSelectionInteractable.InteractableEvents[1].Receiver).OnPress.RemoveListener(OnAccountSelectionPressed);
        ((InteractableOnPressReceiver)_accountSelectionInteractable.InteractableEvents[1].Receiver).OnRelease.RemoveListener(OnAccountSelectionRelease);
        _accountSelectionPressableButtonHoloLens2.ButtonPressed.RemoveListener(OnAccountSelectionPressed);
        _accountSelectionPressableButtonHoloLens2.ButtonReleased.RemoveListener(OnAccountSelectionRelease);

        ((InteractableOnFocusReceiver)_exitInteractable.InteractableEvents[0].Receiver).OnFocusOn.RemoveListener(OnExitEnter);
        ((InteractableOnFocusReceiver)_exitInteractable.InteractableEvents[0].Receiver).OnFocusOff.RemoveListener(OnExitExit);
        ((InteractableOnPressReceiver)_exitInteractable.InteractableEvents[1].Receiver).OnPress.RemoveListener(OnExitPressed);
        ((InteractableOnPressReceiver)_exitInteractable.InteractableEvents[1].Receiver).OnRelease.RemoveListener(OnExitRelease);
        _exitPressableButtonHoloLens2.ButtonPressed.RemoveListener(OnExitPressed);
        _exitPressableButtonHoloLens2.ButtonReleased.RemoveListener(OnExitRelease);
        #endregion
    }
}
