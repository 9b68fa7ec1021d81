// Stand-in for Unity's UnityEngine (legacy animation module): Animation, AnimationState, AnimationClip, WrapMode.
// States play in normalized time on the engine's frames; no curves are sampled.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's legacy animation by advancing each playing state's normalized time once per
    /// Engine.Frame, with no curves sampled. Enabling a state registers its Animation in a static
    /// playing list, which is hooked to Engine.Frame on first use. OnFrame drops animations that
    /// are gone or have no enabled state. A wrap mode set on the Animation reaches a state only
    /// when that state is played, and only if it was set more recently than the state's own, as a
    /// shared counter decides.
    /// </summary>
    public enum WrapMode
    {
        /// <summary>
        /// Unity also defines PingPong = 4, which this stub lacks.
        /// </summary>
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        ClampForever = 8
    }

    /// <summary>A clip is only a name, a length in seconds (set by the host) and a wrap mode.</summary>
    public class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; } = WrapMode.Default;
    }

    public class AnimationState
    {
        private static long s_WrapModeStamp;

        internal Animation m_Animation;
        private float m_NormalizedTime;
        private WrapMode m_WrapMode = WrapMode.Default;
        private bool m_Enabled;
        internal long m_WrapModeSetAt;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            m_Animation = owner;
            this.clip = clip;
            this.name = name;
        }

        internal static long NextStamp() => ++s_WrapModeStamp;

        public AnimationClip clip { get; }
        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public float length => clip != null ? clip.length : 0f;

        public float normalizedTime
        {
            get => m_NormalizedTime;
            set => m_NormalizedTime = value;
        }

        public float time
        {
            get => m_NormalizedTime * length;
            set => m_NormalizedTime = length > 0f ? value / length : 0f;
        }

        public WrapMode wrapMode
        {
            get => m_WrapMode;
            set
            {
                m_WrapMode = value;
                m_WrapModeSetAt = NextStamp();
            }
        }

        /// <summary>True while the state plays; setting it starts or stops the state.</summary>
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                m_Enabled = value;
                if (value) Animation.Track(m_Animation);
            }
        }

        internal WrapMode EffectiveWrapMode
        {
            get
            {
                WrapMode mode = m_WrapMode;
                if (mode == WrapMode.Default && clip != null) mode = clip.wrapMode;
                return mode == WrapMode.Default ? WrapMode.Once : mode;
            }
        }

        internal void Advance(float deltaTime)
        {
            float len = length;
            WrapMode mode = EffectiveWrapMode;
            if (len <= 0f)
            {
                if (mode == WrapMode.Once)
                {
                    m_NormalizedTime = speed < 0f ? 0f : 1f;
                    m_Enabled = false;
                }
                return;
            }

            float t = m_NormalizedTime + deltaTime * speed / len;
            switch (mode)
            {
                case WrapMode.Loop:
                    t -= Mathf.Floor(t);
                    break;
                case WrapMode.ClampForever:
                    t = Mathf.Clamp01(t);
                    break;
                default:
                    // When a Once or Clamp state passes its end, it stays at normalized time 1 (or
                    // 0 when playing backwards) and is disabled. Unity resets a Once state to the
                    // clip's start when it stops; here the time is reset only by the next Play.
                    if ((speed > 0f && t >= 1f) || (speed < 0f && t <= 0f))
                    {
                        t = speed < 0f ? 0f : 1f;
                        m_Enabled = false;
                    }
                    break;
            }
            m_NormalizedTime = t;
        }
    }

    /// <summary>Legacy Animation component: named states made from clips, played on Engine.Frame.</summary>
    public class Animation : Behaviour
    {
        private static readonly List<Animation> s_Playing = new List<Animation>();
        private static bool s_Hooked;

        private List<AnimationClip> m_Clips = new List<AnimationClip>();
        private List<string> m_ClipNames = new List<string>();
        [NonSerialized] private List<AnimationState> m_States;
        private WrapMode m_WrapMode = WrapMode.Default;
        private long m_WrapModeSetAt;

        private AnimationClip m_Clip;

        public AnimationClip clip
        {
            get => m_Clip;
            set => m_Clip = value;
        }

        /// <summary>Applies to the states played after it is set (Default: the clip's mode, i.e. Once).</summary>
        public WrapMode wrapMode
        {
            get => m_WrapMode;
            set
            {
                m_WrapMode = value;
                m_WrapModeSetAt = AnimationState.NextStamp();
            }
        }

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState state in States)
                {
                    if (state.name == name) return state;
                }
                return null;
            }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState state in States)
                {
                    if (state.enabled) return true;
                }
                return false;
            }
        }

        /// <summary>The states, made from the clips when first needed (a copy made by Instantiate makes its own).</summary>
        private List<AnimationState> States
        {
            get
            {
                if (m_States == null)
                {
                    m_States = new List<AnimationState>();
                    for (int i = 0; i < m_Clips.Count; i++) m_States.Add(new AnimationState(this, m_Clips[i], m_ClipNames[i]));
                }
                return m_States;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            RemoveClip(newName);
            m_Clips.Add(clip);
            m_ClipNames.Add(newName);
            States.Add(new AnimationState(this, clip, newName));
            if (m_Clip == null) m_Clip = clip;
        }

        private void RemoveClip(string clipName)
        {
            int index = m_ClipNames.IndexOf(clipName);
            if (index < 0) return;
            m_Clips.RemoveAt(index);
            m_ClipNames.RemoveAt(index);
            States.RemoveAll(s => s.name == clipName);
        }

        public bool Play()
        {
            if (m_Clip == null) return false;
            AnimationState state = this[m_Clip.name];
            if (state == null)
            {
                AddClip(m_Clip, m_Clip.name);
                state = this[m_Clip.name];
            }
            return PlayState(state);
        }

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            return PlayState(state);
        }

        private bool PlayState(AnimationState state)
        {
            foreach (AnimationState other in States)
            {
                if (other != state) other.enabled = false;
            }
            if (m_WrapModeSetAt > state.m_WrapModeSetAt) state.wrapMode = m_WrapMode;

            // A state that ran to its end starts over, as Unity rewinds it when it stops.
            if (!state.enabled)
            {
                if (state.speed >= 0f && state.normalizedTime >= 1f) state.normalizedTime = 0f;
                else if (state.speed < 0f && state.normalizedTime <= 0f) state.normalizedTime = 1f;
            }
            state.enabled = true;
            return true;
        }

        /// <summary>Stops every state and rewinds it.</summary>
        public void Stop()
        {
            foreach (AnimationState state in States) StopState(state);
        }

        public void Stop(string name)
        {
            AnimationState state = this[name];
            if (state != null) StopState(state);
        }

        private static void StopState(AnimationState state)
        {
            state.enabled = false;
            state.normalizedTime = 0f;
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = this[name];
            return state != null && state.enabled;
        }

        internal static void Track(Animation animation)
        {
            if (!s_Hooked)
            {
                s_Hooked = true;
                Engine.Frame += OnFrame;
            }
            if (ReferenceEquals(animation, null)) return;
            foreach (Animation tracked in s_Playing)
            {
                if (ReferenceEquals(tracked, animation)) return;
            }
            s_Playing.Add(animation);
        }

        private static void OnFrame()
        {
            float dt = Time.deltaTime;
            foreach (Animation animation in s_Playing.ToArray())
            {
                if (animation == null || !animation.isPlaying)
                {
                    s_Playing.RemoveAll(a => ReferenceEquals(a, animation));
                    continue;
                }
                if (!animation.isActiveAndEnabled) continue;
                foreach (AnimationState state in animation.States.ToArray())
                {
                    if (state.enabled) state.Advance(dt);
                }
            }
        }
    }
}
