/*
 * Holds the press and release clips for buttons and plays them as effect audio through
 * AudioFrameComponent. BackToMain reaches it through ListenerFrameComponent on every press and on
 * each accepted release.
 */
using VallezaFramework;
using UnityEngine;

/// <summary>
/// Button的音频加载
/// </summary>
public class ButtonAudioSceneComponent : SceneComponent
{
    public AudioClip MRTK_ButtonPress;
    public AudioClip MRTK_ButtonUnpress;
    #region Frame
    public override void StartComponent()
    {

    }

    public override void EndComponent()
    {

    }
    #endregion

    /// <summary>
    /// 鼠标按下音频
    /// </summary>
    [AddListenerEvent]
    public void PlayButtonPressAudio()
    {
        AudioFrameComponent.Instance.PlayEffectAudio(MRTK_ButtonPress);
    }

    /// <summary>
    /// 鼠标松开音频
    /// </summary>
    [AddListenerEvent]
    public void PlayButtonUnpressAudio()
    {
        AudioFrameComponent.Instance.PlayEffectAudio(MRTK_ButtonUnpress);
    }
}
