/*
 * Plays sound effects from clips loaded by name with Resources.Load. Awake publishes the component
 * as Instance and adds one AudioSource, used when no source is passed; callers can pass their own
 * source instead. Playing assigns the clip and restarts the source, which cuts off its previous
 * effect.
 */
using UnityEngine;

namespace VallezaFramework
{
    /// <summary>
    /// 音效播放：音频按名称从 Resources 加载
    /// </summary>
    public class AudioFrameComponent : MonoBehaviour
    {
        public static AudioFrameComponent Instance;

        private AudioSource effectAudioSource;

        private void Awake()
        {
            Instance = this;
            effectAudioSource = gameObject.AddComponent<AudioSource>();
        }

        public AudioClip GetAudioClip(string audioName)
        {
            AudioClip audioClip = Resources.Load<AudioClip>(audioName);
            // A missing clip logs a warning and gives null, which the private PlayEffectAudio then
            // skips.
            if (audioClip == null)
            {
                Debug.LogWarning("找不到音频:" + audioName);
            }
            return audioClip;
        }

        public void PlayEffectAudio(AudioClip audioClip)
        {
            PlayEffectAudio(audioClip, effectAudioSource);
        }

        public void PlayEffectAudio(string audioName, AudioSource audioSource)
        {
            PlayEffectAudio(GetAudioClip(audioName), audioSource);
        }

        private void PlayEffectAudio(AudioClip audioClip, AudioSource audioSource)
        {
            if (audioClip == null || audioSource == null)
            {
                return;
            }
            audioSource.clip = audioClip;
            audioSource.Play();
        }

        /// <summary>
        /// A null source is ignored.
        /// </summary>
        public void StopEffectAudio(AudioSource audioSource)
        {
            if (audioSource != null)
            {
                audioSource.Stop();
            }
        }
    }
}
