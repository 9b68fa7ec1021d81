/*
 * A confirmation window with Sure and Cancel buttons. InitView binds each button's object, its
 * MRTK Interactable and PressableButtonHoloLens2, and its selected and unselected images. Init
 * then subscribes the handlers, and OnViewHide removes every one of them. Focus switches a button
 * between its two images and press plays a click sound. Release, after a 245 ms delay, either
 * saves the environment move data and calls SceneEsc for Sure, or hides this window for Cancel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using VallezaFramework;
using System;
using Cysharp.Threading.Tasks;
using Microsoft.MixedReality.Toolkit.UI;

[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class ExitSure : BaseWindow
{
	private GameObject _sure;
	private Interactable _sureInteractable;
	private PressableButtonHoloLens2 _surePressableButtonHoloLens2;
	private Image _sureNoSelect;
	private Image _sureSelect;
	private GameObject _cancel;
	private Interactable _cancelInteractable;
	private PressableButtonHoloLens2 _cancelPressableButtonHoloLens2;
	private Image _cancelNoSelect;
	private Image _cancelSelect;

	/// <summary>
	/// Relies on the fields bound in InitView and on each Interactable having at least two events:
	/// index 0 is used for focus and index 1 for press and release. Press and release handlers are
	/// attached to both the Interactable and the pressable button, so either input path triggers
	/// them.
	/// </summary>
	public override void Init()
	{
		_sureInteractable.InteractableEvents[0].Receiver.OnFocusOn.AddListener(OnSureEnter);
		_sureInteractable.InteractableEvents[0].Receiver.OnFocusOff.AddListener(OnSureExit);

		_sureInteractable.InteractableEvents[1].Receiver.OnPress.AddListener(OnSurePressed);
		_sureInteractable.InteractableEvents[1].Receiver.OnRelease.AddListener(OnSureReleased);

		_surePressableButtonHoloLens2.ButtonPressed.AddListener(OnSurePressed);
		_surePressableButtonHoloLens2.ButtonReleased.AddListener(OnSureReleased);

		_cancelInteractable.InteractableEvents[0].Receiver.OnFocusOn.AddListener(OnCancelEnter);
		_cancelInteractable.InteractableEvents[0].Receiver.OnFocusOff.AddListener(OnCancelExit);

		_cancelInteractable.InteractableEvents[1].Receiver.OnPress.AddListener(OnCancelPressed);
		_cancelInteractable.InteractableEvents[1].Receiver.OnRelease.AddListener(OnCancelReleased);

		_cancelPressableButtonHoloLens2.ButtonPressed.AddListener(OnCancelPressed);
		_cancelPressableButtonHoloLens2.ButtonReleased.AddListener(OnCancelReleased);
	}

	private void OnCancelPressed()
	{
		ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
	}

	private void OnSurePressed()
	{
		ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
	}

	/// <summary>
	/// Binds by child name; Sure and Cancel each supply three components from the same object.
	/// </summary>
	protected override void InitView()
	{
		BindUi(ref _sure, "Sure");
		BindUi(ref _sureInteractable, "Sure");
		BindUi(ref _surePressableButtonHoloLens2, "Sure");

		BindUi(ref _sureNoSelect, "SureNoSelect");
		BindUi(ref _sureSelect, "SureSelect");

		BindUi(ref _cancel,"Cancel");
		BindUi(ref _cancelInteractable, "Cancel");
		BindUi(ref _cancelPressableButtonHoloLens2, "Cancel");

		BindUi(ref _cancelNoSelect,"CancelNoSelect");
		BindUi(ref _cancelSelect,"CancelSelect");
	}

	protected override void InitListener()
	{
	}

	/// <summary>
	/// Ignored unless the button is still touched or focused when released. The move data is saved
	/// before SceneEsc so it is written before the scene is left.
	/// </summary>
	private async void OnSureReleased()
	{
		if (!_surePressableButtonHoloLens2.IsTouching && !_sureInteractable.HasFocus)
			return;
		ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
		await UniTask.Delay(TimeSpan.FromMilliseconds(245));
		ListenerFrameComponent.Instance.envMoveSceneComponent.SaveEnvMoveData();
		SceneLoadFrameComponent.Instance.SceneEsc();
	}

	private void OnSureExit()
	{
		DisPlayObj(false,_sureSelect);
		DisPlayObj(true,_sureNoSelect);
	}

	private void OnSureEnter()
	{
		DisPlayObj(true,_sureSelect);
		DisPlayObj(false,_sureNoSelect);
	}

	/// <summary>
	/// Uses the same release check and delay as OnSureReleased, then hides only this window.
	/// </summary>
	private async void OnCancelReleased()
	{
		if (!_cancelPressableButtonHoloLens2.IsTouching && !_cancelInteractable.HasFocus)
			return;
		ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
		await UniTask.Delay(TimeSpan.FromMilliseconds(245));
		HideThisView();
	}

	private void OnCancelExit()
	{
		DisPlayObj(false,_cancelSelect);
		DisPlayObj(true,_cancelNoSelect);
	}

	private void OnCancelEnter()
	{
		DisPlayObj(true,_cancelSelect);
		DisPlayObj(false,_cancelNoSelect);
	}

	/// <summary>
	/// Removes exactly the subscriptions made in Init, after the base hide logic, so a later Init
	/// does not attach each handler a second time.
	/// </summary>
	public override void OnViewHide()
	{
		base.OnViewHide();
		_sureInteractable.InteractableEvents[0].Receiver.OnFocusOn.RemoveListener(OnSureEnter);
		_sureInteractable.InteractableEvents[0].Receiver.OnFocusOff.RemoveListener(OnSureExit);

		_sureInteractable.InteractableEvents[1].Receiver.OnPress.RemoveListener(OnSurePressed);
		_sureInteractable.InteractableEvents[1].Receiver.OnRelease.RemoveListener(OnSureReleased);

		_surePressableButtonHoloLens2.ButtonPressed.RemoveListener(OnSurePressed);
		_surePressableButtonHoloLens2.ButtonReleased.RemoveListener(OnSureReleased);

		_cancelInteractable.InteractableEvents[0].Receiver.OnFocusOn.RemoveListener(OnCancelEnter);
		_cancelInteractable.InteractableEvents[0].Receiver.OnFocusOff.RemoveListener(OnCancelExit);

		_cancelInteractable.InteractableEvents[1].Receiver.OnPress.RemoveListener(OnCancelPressed);
		_cancelInteractable.InteractableEvents[1].Receiver.OnRelease.RemoveListener(OnCancelReleased);

		_cancelPressableButtonHoloLens2.ButtonPressed.RemoveListener(OnCancelPressed);
		_cancelPressableButtonHoloLens2.ButtonReleased.RemoveListener(OnCancelReleased);
	}
}
