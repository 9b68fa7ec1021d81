/*
 * Drives a hand-attached menu of six icon buttons. A palm-up hand constraint on the "IconMenu"
 * entity shows the "IconManager" root when a hand is first detected, but only if the "Env" entity
 * state is true, and hides it when the last hand is lost. Each icon "N" has a button entity
 * "NGam". Hovering that button swaps child 0 and child 3 of the icon, pressing it plays a sound,
 * and releasing it reports N to the step controller through IsClickRight and resets the icon's
 * images. A single stored coroutine can blink one icon's children 1 and 2; it is stopped before a
 * new one starts and when the component ends.
 */
using Cysharp.Threading.Tasks;
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using Microsoft.MixedReality.Toolkit.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

public class IconMenuControllerComponent : SceneComponent
{
    /// <summary>
    /// Each numbered group holds the icon object "N", its button object "NGam" and that button's
    /// two MRTK input components, with N running from 1 to 6.
    /// </summary>
    private GameObject _1;
    private GameObject _1Gam;
    private Interactable _1GamInteractable;
    private PressableButtonHoloLens2 _1GamPressableButtonHoloLens2;
    private GameObject _2;
    private GameObject _2Gam;
    private Interactable _2GamInteractable;
    private PressableButtonHoloLens2 _2GamPressableButtonHoloLens2;
    private GameObject _3;
    private GameObject _3Gam;
    private Interactable _3GamInteractable;
    private PressableButtonHoloLens2 _3GamPressableButtonHoloLens2;
    private GameObject _4;
    private GameObject _4Gam;
    private Interactable _4GamInteractable;
    private PressableButtonHoloLens2 _4GamPressableButtonHoloLens2;
    private GameObject _5;
    private GameObject _5Gam;
    private Interactable _5GamInteractable;
    private PressableButtonHoloLens2 _5GamPressableButtonHoloLens2;
    private GameObject _6;
    private GameObject _6Gam;
    private Interactable _6GamInteractable;
    private PressableButtonHoloLens2 _6GamPressableButtonHoloLens2;

    /// <summary>
    /// Source of the hand-detection events; it is assigned in StartComponent after Init and before
    /// OnAddListener, which dereferences it.
    /// </summary>
    private HandConstraintPalmUp iconConstraintPalmUp;
    private string clickBtn;
    /// <summary>
    /// Handle to the running blink coroutine; SetHighLightTask stops the previous one before
    /// storing a new one, so at most one blink started here is alive.
    /// </summary>
    private Coroutine highLightTask;

    public override void StartComponent()
    {
        Init();
        iconConstraintPalmUp = GetEntity<HandConstraintPalmUp>("IconMenu");
        OnAddListener();
        // The menu starts hidden and becomes visible only through OnFirstHandDetected.
        DisplayEntity(false, "IconManager");
        // Scale is forced to one so the menu has full size whenever it is later shown.
        GetEntity<Transform>("IconManager").localScale = Vector3.one;
    }

    [AddListenerEvent]
    private void OnAddListener()
    {
        iconConstraintPalmUp.OnFirstHandDetected.AddListener(OnFirstHandDetected);
        iconConstraintPalmUp.OnLastHandLost.AddListener(OnLastHandLost);
    }

    private void OnLastHandLost()
    {
        DisplayEntity(false, "IconManager");
    }

    /// <summary>
    /// If GetEntityState does not report "Env" as true, a detected hand leaves the menu hidden.
    /// </summary>
    private async void OnFirstHandDetected()
    {
        if(GetEntityState("Env"))
            DisplayEntity(true,"IconManager");
    }

    [AddListenerEvent]
    private void OnRemoveListener()
    {
        iconConstraintPalmUp.OnFirstHandDetected.RemoveListener(OnFirstHandDetected);
        iconConstraintPalmUp.OnLastHandLost.RemoveListener(OnLastHandLost);
    }

    /// <summary>
    /// Stops any blinking icon and unsubscribes the two hand events added in StartComponent.
    /// </summary>
    public override void EndComponent()
    {
        if (highLightTask != null)
        {
            StopCoroutine(highLightTask);
        }
        OnRemoveListener();
    }

    /// <summary>
    /// Binds the six icon groups by entity name. For each button it registers hover enter and exit
    /// handlers keyed by the icon name, the shared press handler and that button's own release
    /// handler.
    /// </summary>
    private void Init()
    {
        _1 = GetEntity<Transform>("1").gameObject;
        _1Gam = GetEntity<Transform>("1Gam").gameObject;
        _1GamInteractable = GetEntity<Interactable>("1Gam");
        _1GamPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("1Gam");

        _2 = GetEntity<Transform>("2").gameObject;
        _2Gam = GetEntity<Transform>("2Gam").gameObject;
        _2GamInteractable = GetEntity<Interactable>("2Gam");
        _2GamPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("2Gam");

        _3 = GetEntity<Transform>("3").gameObject;
        _3Gam = GetEntity<Transform>("3Gam").gameObject;
        _3GamInteractable = GetEntity<Interactable>("3Gam");
        _3GamPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("3Gam");

        _4 = GetEntity<Transform>("4").gameObject;
        _4Gam = GetEntity<Transform>("4Gam").gameObject;
        _4GamInteractable = GetEntity<Interactable>("4Gam");
        _4GamPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("4Gam");

        _5 = GetEntity<Transform>("5").gameObject;
        _5Gam = GetEntity<Transform>("5Gam").gameObject;
        _5GamInteractable = GetEntity<Interactable>("5Gam");
        _5GamPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("5Gam");

        _6 = GetEntity<Transform>("6").gameObject;
        _6Gam = GetEntity<Transform>("6Gam").gameObject;
        _6GamInteractable = GetEntity<Interactable>("6Gam");
        _6GamPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("6Gam");

        
        MRTKButtonListener.AddListener(_1GamInteractable,_1GamPressableButtonHoloLens2,
            () => ExamIconEnter("1"), () => ExamIconExit("1"), ExamIconPressed, ExamIcon1Release);

        MRTKButtonListener.AddListener(_2GamInteractable,_2GamPressableButtonHoloLens2,
            () => ExamIconEnter("2"), () => ExamIconExit("2"), ExamIconPressed, ExamIcon2Release);

        MRTKButtonListener.AddListener(_3GamInteractable,_3GamPressableButtonHoloLens2,
            ()=>ExamIconEnter("3"),()=>ExamIconExit("3"),ExamIconPressed,ExamIcon3Release);

        MRTKButtonListener.AddListener(_4GamInteractable,_4GamPressableButtonHoloLens2,
            ()=>ExamIconEnter("4"),()=>ExamIconExit("4"),ExamIconPressed,ExamIcon4Release);

        MRTKButtonListener.AddListener(_5GamInteractable,_5GamPressableButtonHoloLens2,
            ()=>ExamIconEnter("5"),()=>ExamIconExit("5"),ExamIconPressed,ExamIcon5Release);

        MRTKButtonListener.AddListener(_6GamInteractable,_6GamPressableButtonHoloLens2,
            ()=>ExamIconEnter("6"),()=>ExamIconExit("6"),ExamIconPressed,ExamIcon6Release);
    }

    /// <summary>
    /// Hovering hides child 0 of the icon and shows child 3; ExamIconExit reverses this.
    /// </summary>
    private void ExamIconEnter(string iconName)
    {
        DisPlayObj(false,GetEntity<Transform>(iconName).GetChild(0).gameObject);
        DisPlayObj(true,GetEntity<Transform>(iconName).GetChild(3).gameObject);
    }

    private void ExamIconExit(string iconName)
    {
        DisPlayObj(true,GetEntity<Transform>(iconName).GetChild(0).gameObject);
        DisPlayObj(false,GetEntity<Transform>(iconName).GetChild(3).gameObject);
    }

    private void ExamIconPressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }

    /// <summary>
    /// A release counts only if the button still has focus or is being touched, so a release after
    /// the pointer has moved away and the finger has left does nothing. It then plays the unpress
    /// sound, waits 245 ms, reports 1 to the step controller and restores the icon's images.
    /// ExamIcon2Release to ExamIcon6Release follow the same steps with their own number.
    /// </summary>
    private async void ExamIcon1Release()
    {
        if(!_1GamInteractable.HasFocus && !_1GamPressableButtonHoloLens2.IsTouching)
            return;

        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        ListenerFrameComponent.Instance.stepControllerSceneComponent.IsClickRight(1);
        IconImageReset(_1);
    }

    private async void ExamIcon2Release()
    {
        if(!_2GamInteractable.HasFocus && !_2GamPressableButtonHoloLens2.IsTouching)
            return;

        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        ListenerFrameComponent.Instance.stepControllerSceneComponent.IsClickRight(2);
        IconImageReset(_2);
    }

    private async void ExamIcon3Release()
    {
        if(!_3GamInteractable.HasFocus && !_3GamPressableButtonHoloLens2.IsTouching)
            return;

        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        ListenerFrameComponent.Instance.stepControllerSceneComponent.IsClickRight(3);
        IconImageReset(_3);
    }

    private async void ExamIcon4Release()
    {
        if(!_4GamInteractable.HasFocus && !_4GamPressableButtonHoloLens2.IsTouching)
            return;

        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        ListenerFrameComponent.Instance.stepControllerSceneComponent.IsClickRight(4);
        IconImageReset(_4);
    }

    private async void ExamIcon5Release()
    {
        if(!_5GamInteractable.HasFocus && !_5GamPressableButtonHoloLens2.IsTouching)
            return;

        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        ListenerFrameComponent.Instance.stepControllerSceneComponent.IsClickRight(5);
        IconImageReset(_5);
    }

    private async void ExamIcon6Release()
    {
        if(!_6GamInteractable.HasFocus && !_6GamPressableButtonHoloLens2.IsTouching)
            return;

        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        ListenerFrameComponent.Instance.stepControllerSceneComponent.IsClickRight(6);
        IconImageReset(_6);
    }

    /// <summary>
    /// Replaces any running blink with a new one on the given icon. With isOn false the new
    /// coroutine ends at once, so the call stops blinking without resetting the images.
    /// </summary>
    [AddListenerEvent]
    private void SetHighLightTask(GameObject icon,bool isOn)
    {
        StopHighLightTask();
        highLightTask = StartCoroutine(HighLightTask(icon,isOn));
    }

    /// <summary>
    /// Alternates child 1 and child 2 of the icon every 0.25 s, a full cycle per 0.5 s. When isOn
    /// is true it never ends by itself and runs until StopCoroutine is called.
    /// </summary>
    private System.Collections.IEnumerator HighLightTask(GameObject icon,bool isOn)
    {
        var iconSe = icon.transform.GetChild(1).gameObject;
        var iconSe1 = icon.transform.GetChild(2).gameObject;
        if (isOn)
        {
            while (true)
            {
                DisPlayObj(false,iconSe1);
                DisPlayObj(true,iconSe);
                yield return new WaitForSeconds(0.25f);

                DisPlayObj(true,iconSe1);
                DisPlayObj(false,iconSe);
                yield return new WaitForSeconds(0.25f);
            }
        }
    }

    /// <summary>
    /// Stops the stored coroutine but leaves the field set, and leaves the icon's children as the
    /// last blink step left them.
    /// </summary>
    [AddListenerEvent]
    private void StopHighLightTask()
    {
        if (highLightTask != null)
        {
            StopCoroutine(highLightTask);
        }
    }

    private void DisPlayObj(bool isShow,GameObject obj)
    {
        obj.SetActive(isShow);
    }

    /// <summary>
    /// Restores the icon's resting look: child 0 shown and children 1 to 3 hidden. This undoes any
    /// hover or blink state, and the icon needs at least four children.
    /// </summary>
    private void IconImageReset(GameObject icon)
    {
        var img1 = icon.transform.GetChild(0).gameObject;
        var img2 = icon.transform.GetChild(1).gameObject;
        var img3 = icon.transform.GetChild(2).gameObject;
        var img4 = icon.transform.GetChild(3).gameObject;
        DisPlayObj(true,img1);
        DisPlayObj(false,img2);
        DisPlayObj(false,img3);
        DisPlayObj(false,img4);
    }
}
