// Replacement for QFramework's AudioKit (music, sound, voice), written from the project's calls.
using UnityEngine;

namespace QFramework
{
    /// <summary>
    /// Plays clips through AudioSources on one hidden GameObject "[AudioKit]" (made on first use, remade after a scene reset):
    /// one source for music, one for voice, one for sounds (one-shots, so sounds overlap).
    /// Names "resources://X" load Resources.Load&lt;AudioClip&gt;("X").
    /// </summary>
    public static class AudioKit
    {
        private static GameObject _root;
        private static AudioSource _music;
        private static AudioSource _voice;
        private static AudioSource _sound;

        public static void PlayMusic(string musicName, bool loop = true)
        {
            Play(ref _music, musicName, loop);
        }

        public static void PauseMusic() => Pause(_music);
        public static void ResumeMusic() => Resume(_music);
        public static void StopMusic() => Stop(_music);

        public static void PlayVoice(string voiceName)
        {
            Play(ref _voice, voiceName, false);
        }

        public static void PauseVoice() => Pause(_voice);
        public static void ResumeVoice() => Resume(_voice);
        public static void StopVoice() => Stop(_voice);

        public static void PlaySound(string soundName)
        {
            var clip = LoadClip(soundName);
            if (clip == null) return;
            Source(ref _sound).PlayOneShot(clip);
        }

        private static void Play(ref AudioSource source, string clipName, bool loop)
        {
            var clip = LoadClip(clipName);
            if (clip == null) return;
            var audioSource = Source(ref source);
            audioSource.Stop();
            audioSource.clip = clip;
            audioSource.loop = loop;
            audioSource.Play();
        }

        private static void Pause(AudioSource source)
        {
            if (source != null) source.Pause();
        }

        private static void Resume(AudioSource source)
        {
            if (source != null) source.UnPause();
        }

        private static void Stop(AudioSource source)
        {
            if (source != null) source.Stop();
        }

        private static AudioClip LoadClip(string clipName)
        {
            const string prefix = "resources://";
            var path = clipName != null && clipName.StartsWith(prefix) ? clipName.Substring(prefix.Length) : clipName;
            var clip = string.IsNullOrEmpty(path) ? null : Resources.Load<AudioClip>(path);
            if (clip == null) Debug.LogWarning($"AudioKit: audio clip not found: {clipName}");
            return clip;
        }

        /// <summary>The source in that slot, made (with the root object) if missing or destroyed.</summary>
        private static AudioSource Source(ref AudioSource source)
        {
            if (source != null) return source;
            if (_root == null)
            {
                _root = new GameObject("[AudioKit]") { hideFlags = HideFlags.HideInHierarchy };
            }
            source = _root.AddComponent<AudioSource>();
            return source;
        }
    }
}
