/*
 * Drives a window with three panels that replace one another (a scrolling dialog list, an image
 * with a caption, and a phone number), plus an end button and a score text. ShowPart hides all
 * three panels and shows at most one. SetIntercom, ShowTexContent and ShowPhone each call ShowPart
 * first, then pass text and an audio name to StartShowText. StartShowText keeps one ShowText
 * coroutine in showText; it types text character by character and plays a clip through the
 * AudioSource that Init takes from _audioSource. Init reads fields that InitView binds, so those
 * bindings must exist first.
 */
using System.Collections;
using Cysharp.Threading.Tasks;
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class Intercom : BaseWindow
{
    private Image _intercomBG;
    private GameObject _content;
    private GameObject _bz_Dialog;
    private GameObject _other_Dialog;
    private GameObject _showImgTex;
    private Image _showImg;
    private Text _showTex;
    private Image _phone;
    private Text _phoneNum;
    private GameObject _audioSource;
    private Image _endSelect;
    private Image _endNoSelect;
    private GameObject _end;
    private Interactable _endInteractable;
    private PressableButtonHoloLens2 _endPressableButtonHoloLens2;
    private Text _praScore;
    /// <summary>
    /// Taken from the bound _audioSource object in Init; ShowText swaps its clip for each new line.
    /// </summary>
    private AudioSource audioSource;
    /// <summary>
    /// Handle of the single typewriter coroutine in flight; StartShowText stops it before starting
    /// another.
    /// </summary>
    private Coroutine showText;

    public override void Init()
    {
        audioSource = _audioSource.GetComponent<AudioSource>();
        #region Button监听添加
        // OnViewHide removes the same six handlers, so the two calls must list them identically.
        MRTKButtonListener.AddListener(_endInteractable, _endPressableButtonHoloLens2, OnEndEnter, OnEndExit,
            OnEndPressed, OnEndRelease);
        #endregion
        // Starts with every panel hidden and the dialog list emptied; -1 makes DeleteIntercom
        // remove all children.
        ShowPart(0);
        DeleteIntercom(-1);
    }
    public override void OnViewHide()
    {
        base.OnViewHide();
        #region Button监听添加
        MRTKButtonListener.RemoveListener(_endInteractable, _endPressableButtonHoloLens2, OnEndEnter, OnEndExit,
            OnEndPressed, OnEndRelease);
        #endregion
    }
	//自动绑定的范例【勿删，改自动生成的几个接口】
    protected override void InitView()
    {
        BindUi(ref _intercomBG, "IntercomBG");
        BindUi(ref _content, "IntercomBG/Content");
        BindUi(ref _bz_Dialog, "IntercomBG/Bz_Dialog");
        BindUi(ref _other_Dialog, "IntercomBG/Other_Dialog");
        BindUi(ref _showImgTex, "ShowImgTex");
        BindUi(ref _showImg, "ShowImgTex/ShowImg");
        BindUi(ref _showTex, "ShowImgTex/ShowTex");
        BindUi(ref _phone, "Phone");
        BindUi(ref _phoneNum, "Phone/PhoneNum");
        BindUi(ref _audioSource, "AudioSource");
        BindUi(ref _endSelect, "EndSelect");
        BindUi(ref _endNoSelect, "EndNoSelect");
        BindUi(ref _end, "End");
        BindUi(ref _endInteractable, "End");
        BindUi(ref _endPressableButtonHoloLens2, "End");
        BindUi(ref _praScore, "praScore");
    }
    protected override void InitListener()
    {
    }
	
	#region 按钮监听
    private void OnEndEnter()
    {
        DisPlayObj(true, _endSelect);
        DisPlayObj(false, _endNoSelect);
    }
    private void OnEndExit()
    {
        DisPlayObj(false, _endSelect);
        DisPlayObj(true, _endNoSelect);
    }
    private void OnEndPressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }
    private async void OnEndRelease()
    {
        // A release counts only while the button is still focused or touched, so letting go after
        // moving off it does nothing.
        if (!_endInteractable.HasFocus && !_endPressableButtonHoloLens2.IsTouching)
        {
            return;
        }
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        // The view switch comes 245 ms after the unpress sound starts.
        await UniTask.Delay(System.TimeSpan.FromMilliseconds(245));
        ShowView(typeof(BackToMain));
    }
    #endregion
    #region UI操作
    private void ShowPart(int partID)
    {
        // Hides all three panels first so at most one is visible; partID 0 or anything outside 1–3
        // leaves all hidden, while ShowPart(2) ends with only _showImgTex active.
        DisPlayObj(false, _intercomBG.gameObject, _showImgTex, _phone.gameObject);
        switch (partID)
        {
            case 1:
                DisPlayObj(true, _intercomBG.gameObject);
                break;
            case 2:
                DisPlayObj(true, _showImgTex);
                break;
            case 3:
                DisPlayObj(true, _phone.gameObject);
                break;
            case 0:
            default: break;
        }
    }

    #endregion
    #region 对话框显示
    [AddListenerEvent]
    private void SetIntercom(Role role, string content,string audioName)
    {
        ShowPart(1);
        // 士兵, 同伴 and 战友 share the _other_Dialog template; 班长 uses _bz_Dialog.
        var dialogTemplate = role switch
        {
            Role.士兵 => _other_Dialog,
            Role.同伴 => _other_Dialog,
            Role.战友 => _other_Dialog,
            Role.班长 => _bz_Dialog,
            _ => null,
        };
        // Each message is a clone appended under _content, so the list grows until DeleteIntercom
        // clears it.
        var dialog = Instantiate(dialogTemplate, _content.transform);
        dialog.SetActive(true);
        // Relies on the template layout: child 1 holds the speaker text, the first child of child
        // 2 holds the message text.
        dialog.transform.GetChild(1).GetComponent<Text>().text = role.ToString();
        dialog.transform.GetChild(2).GetChild(0).GetComponent<Text>().text = content;
        // Rebuilt from the innermost text outward so each parent sizes itself from an already
        // updated child within this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(dialog.transform.GetChild(2).GetChild(0).GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(dialog.transform.GetChild(2).GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(dialog.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(_content.GetComponent<RectTransform>());
        // No text or content is passed, so ShowText only plays the clip and the message appears at
        // once.
        StartShowText(null, null, audioName);
    }
    [AddListenerEvent]
    private void DeleteIntercom(int count)
    {
        // Out-of-range counts mean clear everything: with 5 children, count 2 removes the two
        // oldest, while -1 or 9 removes all 5.
        if (count < 0 || count > _content.transform.childCount)
        {
            count = _content.transform.childCount;
        }
        // Destroy is deferred to the end of the frame, so childCount and child indices stay stable
        // while the loop runs.
        for (int i = 0; i < count; i++)
        {
            Destroy(_content.transform.GetChild(i).gameObject);
        }
    }
    #endregion
    #region 电话
    [AddListenerEvent]
    private void ShowPhone(string phoneNum)
    {
        ShowPart(3);
        // With time 0 the digits appear without a timed gap, one coroutine yield per character,
        // while the 电话接通嘟 clip plays.
        StartShowText(_phoneNum, phoneNum, "电话接通嘟", 0f);
    }
    #endregion
    #region 文本内容
    [AddListenerEvent]
    private void ShowTexContent(ShowImgType imgName, string content,string audioName)
    {
        ShowPart(2);
        // The sprite path comes from the enum name; Resources.Load returns null when no such asset
        // exists.
        _showImg.sprite = Resources.Load<Sprite>("textures/" + imgName.ToString());
        StartShowText(_showTex, content, audioName);
    }
    #endregion
    #region 协程打字机
    private void StartShowText(Text text = null, string content = null, string audioName = null, float time = 0.1f)
    {
        // Stopping the old coroutine leaves its audio playing; the clip is only replaced when the
        // new audioName is non-empty.
        if (showText!=null)
        {
            StopCoroutine(showText);
        }
        showText = StartCoroutine(ShowText(text, content, audioName, time));
    }
    /// <summary>
    /// Clears the target, starts the clip, and appends one character every time seconds (20
    /// characters at 0.1 s take about 2 s). It then waits for the clip to end, plus a further 0.5
    /// s.
    /// </summary>
    private IEnumerator ShowText(Text text = null, string content = null, string audioName = null, float time = 0.1f)
    {
        if (text)
        {
            text.text = "";
        }
        if (!string.IsNullOrEmpty(audioName))
        {
            audioSource.clip = AudioFrameComponent.Instance.GetAudioClip(audioName);
            audioSource.Play();
        }
        if (!string.IsNullOrEmpty(content))
        {
            for (int i = 0; i < content.Length; i++)
            {
                text.text += content[i];
                yield return new WaitForSeconds(time);
            }
        }
        if (!string.IsNullOrEmpty(audioName))
        {
            // Keeps the coroutine alive at least as long as the audio.
            yield return new WaitUntil(()=> { return !audioSource.isPlaying; });
        }
        yield return new WaitForSeconds(0.5f);

    }
    #endregion
    #region 成绩/时间显示
    [AddListenerEvent]
    private void ShowTimeOrScore(string content)
    {
        _praScore.text = content;
    }
    #endregion
}
