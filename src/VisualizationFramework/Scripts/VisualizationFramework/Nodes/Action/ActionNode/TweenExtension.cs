/*
 * Extension methods that turn a Transform plus node settings into DOTween tweens for moving,
 * rotating and scaling, and that apply easing to those tweens. The increment variants read the
 * transform's current position, rotation or scale at call time and combine the increment with it.
 * Unsupported enum values throw ArgumentOutOfRangeException rather than returning null.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Visualization
{
    public static class TweenExtension
    {
        #region 移动&增量移动

        /// <summary>
        /// World space tweens position and local space tweens localPosition. Both move to
        /// targetPoint over time seconds.
        /// </summary>
        public static Tween GetMoveTween(this Transform transform, SpaceType spaceType, Vector3 targetPoint, float time)
        {
            return spaceType switch
            {
                SpaceType.World => transform.DOMove(targetPoint, time),
                SpaceType.Local => transform.DOLocalMove(targetPoint, time),
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        /// <summary>
        /// Adds the increment to the current position at call time. For example, position (1,0,0)
        /// with increment (0,2,0) tweens to (1,2,0).
        /// </summary>
        public static Tween GetMoveIncrementTween(this Transform transform, SpaceType spaceType, Vector3 increment,
            float time)
        {
            return spaceType switch
            {
                SpaceType.World => transform.DOMove(transform.position + increment, time),
                SpaceType.Local => transform.DOLocalMove(transform.localPosition + increment, time),
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        #endregion

        #region 旋转&增量旋转

        /// <summary>
        /// Chooses among four DOTween rotate calls by space and by whether the target is given as
        /// Euler angles or as a quaternion. The argument that is not used is ignored.
        /// </summary>
        public static Tween GetRotateTween(this Transform transform, SpaceType spaceType, RotationType rotationType,
            Vector3 targetAngle, Quaternion targetRotation, float time)
        {
            switch (spaceType)
            {
                case SpaceType.World:
                    switch (rotationType)
                    {
                        case RotationType.EulerAngle:
                            return transform.DORotate(targetAngle, time);
                        case RotationType.Quaternion:
                            return transform.DORotateQuaternion(targetRotation, time);
                    }

                    break;
                case SpaceType.Local:
                    switch (rotationType)
                    {
                        case RotationType.EulerAngle:
                            return transform.DOLocalRotate(targetAngle, time);
                        case RotationType.Quaternion:
                            return transform.DOLocalRotateQuaternion(targetRotation, time);
                    }

                    break;
            }

            throw new ArgumentOutOfRangeException();
        }

        public static Tween GetRotateIncrementTween(this Transform transform, SpaceType spaceType,
            RotationType rotationType,
            Vector3 incrementAngle, Quaternion incrementRotation, float time)
        {
            // World increments multiply on the left of rotation, so they turn about world axes.
            // Local increments multiply on the right of localRotation, so they turn about the
            // object's own axes.
            switch (spaceType)
            {
                case SpaceType.World:
                    switch (rotationType)
                    {
                        case RotationType.EulerAngle:
                            // Euler increments are converted to a quaternion and tweened as a
                            // quaternion. For example, (0,90,0) turns a quarter turn about the Y
                            // axis.
                            var quaternion = Quaternion.Euler(incrementAngle);
                            return transform.DORotateQuaternion(quaternion * transform.rotation, time);
                        case RotationType.Quaternion:
                            return transform.DORotateQuaternion(incrementRotation * transform.rotation, time);
                    }

                    break;
                case SpaceType.Local:
                    switch (rotationType)
                    {
                        case RotationType.EulerAngle:
                            var quaternion = Quaternion.Euler(incrementAngle);
                            return transform.DOLocalRotateQuaternion(transform.localRotation * quaternion, time);
                        case RotationType.Quaternion:
                            return transform.DOLocalRotateQuaternion(transform.localRotation * incrementRotation, time);
                    }

                    break;
            }

            throw new ArgumentOutOfRangeException();
        }

        #endregion

        #region 缩放&增量缩放

        /// <summary>
        /// 增量缩放动作
        /// </summary>
        public static Tween GetScaleIncrementTween(this Transform transform, OperatorType operatorType,
            Vector3 increment, float time)
        {
            // Every operator targets localScale, since DOScale tweens it. Multiply and Divide work
            // per component: scale (2,4,6) divided by (2,2,2) gives (1,2,3), and multiplied gives
            // (4,8,12). A zero component in increment makes Divide produce an infinite or NaN
            // component.
            return operatorType switch
            {
                OperatorType.Add => transform.DOScale(transform.localScale + increment, time),
                OperatorType.Subtract => transform.DOScale(transform.localScale - increment, time),
                OperatorType.Multiply => transform.DOScale(Vector3.Scale(transform.localScale, increment), time),
                OperatorType.Divide => transform.DOScale(new Vector3(transform.localScale.x / increment.x,
                    transform.localScale.y / increment.y, transform.localScale.z / increment.z), time),
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        #endregion

        #region 运动曲线

        /// <summary>
        /// Default applies the preset Ease value and Custom applies the AnimationCurve. The same
        /// tween is returned, so calls can chain.
        /// </summary>
        public static Tween SetEaseByType(this Tween tween, ConfigType configType, Ease ease, AnimationCurve curve)
        {
            return configType switch
            {
                ConfigType.Default => tween.SetEase(ease),
                ConfigType.Custom => tween.SetEase(curve),
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        #endregion
    }
}
