// Replacement for DOTween (DG.Tweening) tweens, written from the project's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    /// <summary>
    /// A running animation. Created running; start values are read at creation; advanced on Engine.Frame
    /// (from the frame after its creation) by Time.deltaTime; the end value is applied exactly at completion.
    /// </summary>
    public abstract class Tween
    {
        public TweenCallback onComplete;

        private readonly UnityEngine.Object _target;
        private readonly float _duration;
        private readonly Action<float> _apply;
        private readonly int _createdFrame;
        private float _elapsed;
        private bool _active = true;
        private bool _complete;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve easeCurve;

        /// <param name="apply">sets the target's value for the eased progress k (0 = start, 1 = end; may overshoot)</param>
        internal Tween(UnityEngine.Object target, float duration, Action<float> apply)
        {
            _target = target;
            _duration = duration;
            _apply = apply;
            _createdFrame = Time.frameCount;
            if (duration <= 0f) _apply(1f);
            TweenRunner.Add(this);
        }

        public bool IsActive()
        {
            return _active;
        }

        public bool IsComplete()
        {
            return _complete;
        }

        /// <summary>Stops the tween; with complete = true it first jumps to the end and calls onComplete.</summary>
        public void Kill(bool complete = false)
        {
            if (!_active) return;
            if (complete)
            {
                Complete();
                return;
            }
            _active = false;
        }

        internal void Update()
        {
            if (!_active || _createdFrame == Time.frameCount) return;
            if (_target == null)
            {
                _active = false;
                return;
            }
            _elapsed += Time.deltaTime;
            if (_duration <= 0f || _elapsed >= _duration - 1e-5f)
            {
                Complete();
                return;
            }
            var t = _elapsed / _duration;
            _apply(easeCurve != null ? easeCurve.Evaluate(t) : EaseFunctions.Evaluate(ease, t));
        }

        private void Complete()
        {
            if (_target != null) _apply(1f);
            _complete = true;
            _active = false;
            if (onComplete == null) return;
            try
            {
                onComplete();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    /// <summary>A tween of one value of one target.</summary>
    public sealed class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration, Action<float> apply)
            : base(target, duration, apply) { }
    }

    /// <summary>DOTween's sequence type; the project only names it.</summary>
    public sealed class Sequence : Tween
    {
        private Sequence() : base(null, 0f, k => { }) { }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease == Ease.Unset ? Ease.OutQuad : ease;
            t.easeCurve = null;
            return t;
        }

        /// <summary>Eases by the curve evaluated over normalized time (0..1).</summary>
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.easeCurve = animCurve;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    internal static class TweenRunner
    {
        private static readonly List<Tween> Tweens = new List<Tween>();

        static TweenRunner()
        {
            Engine.Frame += Update;
        }

        internal static void Add(Tween tween)
        {
            Tweens.Add(tween);
        }

        private static void Update()
        {
            foreach (var tween in Tweens.ToArray())
            {
                try
                {
                    tween.Update();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                if (!tween.IsActive()) Tweens.Remove(tween);
            }
        }
    }
}
