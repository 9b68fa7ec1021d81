// Stand-in for Unity's UnityEngine (audio module): AudioClip, AudioSource.
// Nothing is heard: a source "plays" for its clip's length (divided by pitch) of engine time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A clip is its name and its sample count, channels and frequency.</summary>
    public class AudioClip : Object
    {
        private AudioClip()
        {
        }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        /// <summary>
        /// The stream argument is ignored in this stub and no sample data is kept, unlike Unity,
        /// where stream makes the clip take its samples from a PCM reader callback as it plays.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency
            };
        }
    }

    public class AudioSource : Behaviour
    {
        private static readonly List<AudioSource> s_Sounding = new List<AudioSource>();
        private static bool s_Hooked;

        /// <summary>One clip being played (the source's clip, or a one-shot).</summary>
        private sealed class Playback
        {
            public AudioClip clip;
            public float time;
            public bool oneShot;
        }

        private float m_Volume = 1f;
        [NonSerialized] private List<Playback> m_Playbacks = new List<Playback>();
        [NonSerialized] private bool m_Paused;

        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public float volume
        {
            get => m_Volume;
            set => m_Volume = Mathf.Clamp01(value);
        }

        public float pitch { get; set; } = 1f;

        public bool isPlaying => !m_Paused && m_Playbacks.Count > 0;

        /// <summary>Playback position of the clip in seconds.</summary>
        public float time
        {
            get
            {
                Playback main = MainPlayback();
                return main != null ? main.time : 0f;
            }
            set
            {
                Playback main = MainPlayback();
                if (main != null) main.time = Mathf.Clamp(value, 0f, main.clip.length);
            }
        }

        public void Play()
        {
            RemoveMain();
            m_Paused = false;
            if (clip == null || !CanPlay()) return;
            Begin(new Playback { clip = clip });
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        /// <summary>Leaves `clip` alone; the source counts as playing for the one-shot clip's length.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            // volumeScale is ignored in this stub, so a one-shot only marks the source as playing
            // for the clip's length; in Unity it scales that one-shot's volume.
            if (clip == null || !CanPlay()) return;
            Begin(new Playback { clip = clip, oneShot = true });
        }

        public void Stop()
        {
            m_Playbacks = new List<Playback>();
            m_Paused = false;
        }

        public void Pause() => m_Paused = true;

        public void UnPause() => m_Paused = false;

        private bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        private Playback MainPlayback()
        {
            foreach (Playback playback in m_Playbacks)
            {
                if (!playback.oneShot) return playback;
            }
            return null;
        }

        private void RemoveMain() => m_Playbacks.RemoveAll(p => !p.oneShot);

        private void Begin(Playback playback)
        {
            m_Playbacks.Add(playback);
            if (!s_Hooked)
            {
                s_Hooked = true;
                Engine.Frame += OnFrame;
            }
            foreach (AudioSource source in s_Sounding)
            {
                if (ReferenceEquals(source, this)) return;
            }
            s_Sounding.Add(this);
        }

        private void Advance(float deltaTime)
        {
            if (m_Paused) return;
            float step = deltaTime * Mathf.Abs(pitch);
            foreach (Playback playback in m_Playbacks.ToArray())
            {
                float length = playback.clip.length;
                playback.time += step;
                if (playback.time < length) continue;
                if (!playback.oneShot && loop && length > 0f)
                {
                    playback.time %= length;
                }
                else
                {
                    m_Playbacks.Remove(playback);
                }
            }
        }

        private static void OnFrame()
        {
            float dt = Time.deltaTime;
            foreach (AudioSource source in s_Sounding.ToArray())
            {
                if (source == null || source.m_Playbacks.Count == 0)
                {
                    s_Sounding.RemoveAll(s => ReferenceEquals(s, source));
                    continue;
                }
                if (!source.isActiveAndEnabled)
                {
                    // A source that is disabled or deactivated stops, as in Unity.
                    source.Stop();
                    continue;
                }
                source.Advance(dt);
            }
        }
    }
}
