// Replacement for DOTween's Transform shortcuts (DOMove, DORotate, DOScale ...), written from the project's calls.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// This stub takes no snapping argument and reads the start position when the tween is
        /// built, whereas DOTween's DOMove has an optional snapping flag and reads start values
        /// when the tween starts playing.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var start = target.position;
            return new Tweener(target, duration, k => target.position = Lerp(start, endValue, k));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            var start = target.localPosition;
            return new Tweener(target, duration, k => target.localPosition = Lerp(start, endValue, k));
        }

        /// <summary>Moves only the local y; x and z stay as they are at each step.</summary>
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            var start = target.localPosition.y;
            return new Tweener(target, duration, k =>
            {
                var p = target.localPosition;
                p.y = start + (endValue - start) * k;
                target.localPosition = p;
            });
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, false, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, true, endValue, duration, mode);
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            var start = target.rotation;
            return new Tweener(target, duration, k => target.rotation = k >= 1f ? endValue : Slerp(start, endValue, k));
        }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            var start = target.localRotation;
            return new Tweener(target, duration, k => target.localRotation = k >= 1f ? endValue : Slerp(start, endValue, k));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var start = target.localScale;
            return new Tweener(target, duration, k => target.localScale = Lerp(start, endValue, k));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>
        /// Euler tweens: Fast turns each axis the short way (never beyond 360), FastBeyond360 lerps the raw
        /// angles (0 to 360 makes a full turn), WorldAxisAdd/LocalAxisAdd add the angles to the start rotation
        /// about world/local axes.
        /// </summary>
        private static Tweener Rotate(Transform target, bool local, Vector3 endValue, float duration, RotateMode mode)
        {
            var startRotation = local ? target.localRotation : target.rotation;
            var startEuler = local ? target.localEulerAngles : target.eulerAngles;
            var change = endValue - startEuler;
            if (mode == RotateMode.Fast)
            {
                change = new Vector3(Shortest(change.x), Shortest(change.y), Shortest(change.z));
            }
            Action<Quaternion> set = q =>
            {
                if (local) target.localRotation = q;
                else target.rotation = q;
            };
            switch (mode)
            {
                case RotateMode.WorldAxisAdd:
                    return new Tweener(target, duration, k => set(Quaternion.Euler(endValue * k) * startRotation));
                case RotateMode.LocalAxisAdd:
                    return new Tweener(target, duration, k => set(startRotation * Quaternion.Euler(endValue * k)));
                default:
                    return new Tweener(target, duration, k => set(Quaternion.Euler(k == 1f ? endValue : startEuler + change * k)));
            }
        }

        private static float Shortest(float delta)
        {
            delta %= 360f;
            if (delta > 180f) delta -= 360f;
            if (delta < -180f) delta += 360f;
            return delta;
        }

        /// <summary>Unclamped lerp (eases may overshoot), exact at k = 1.</summary>
        private static Vector3 Lerp(Vector3 a, Vector3 b, float k)
        {
            return k == 1f ? b : a + (b - a) * k;
        }

        /// <summary>Unclamped spherical interpolation the short way round.</summary>
        private static Quaternion Slerp(Quaternion a, Quaternion b, float k)
        {
            float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            float sign = 1f;
            if (dot < 0f)
            {
                dot = -dot;
                sign = -1f;
            }
            float wa, wb;
            if (dot > 0.9995f)
            {
                wa = 1f - k;
                wb = k * sign;
            }
            else
            {
                float theta = MathF.Acos(MathF.Min(dot, 1f));
                float sin = MathF.Sin(theta);
                wa = MathF.Sin((1f - k) * theta) / sin;
                wb = MathF.Sin(k * theta) / sin * sign;
            }
            float x = wa * a.x + wb * b.x, y = wa * a.y + wb * b.y, z = wa * a.z + wb * b.z, w = wa * a.w + wb * b.w;
            float len = MathF.Sqrt(x * x + y * y + z * z + w * w);
            return new Quaternion(x / len, y / len, z / len, w / len);
        }
    }
}
