/*
 * Rotation action node: it builds a DOTween rotation of a named entity toward a fixed target and
 * wraps it as a QFramework action. The entity is found through EntityFrameComponent on the first
 * GetAction call and then cached. The tween itself is built by TweenExtension.GetRotateTween when
 * the wrapped delegate runs, then eased according to configType.
 */
using VallezaFramework;
using DG.Tweening;
using QFramework;
using UnityEngine;
using XNode;

namespace Visualization
{
    [CreateNodeMenu("动作/物体控制/旋转动作")]
    public class RotateActionNode : BaseActionNode
    {
        private GameObject _gameObject;
        public override string NodeName => "旋转动作";
        public SpaceType spaceType;
        public ConfigType configType;
        public AnimationCurve curve;
        public float time;
        public RotationType rotationType;
        public Vector3 targetAngle;
        public Quaternion targetRotation;
        public string entityName;
        public Ease easeType = Ease.Linear;

        /// <summary>
        /// Copies the current object's Euler angles from GlobalKit into targetAngle, in the chosen
        /// space. Any other space gives zero.
        /// </summary>
        private void GetObjectAngles()
        {
            targetAngle = spaceType switch
            {
                SpaceType.World => GlobalKit.GetCurrentGameObjectWorldAngles(),
                SpaceType.Local => GlobalKit.GetCurrentGameObjectLocalAngles(),
                _ => Vector3.zero
            };
        }

        private void GetObjectRotation()
        {
            targetRotation = spaceType switch
            {
                SpaceType.World => GlobalKit.GetCurrentGameObjectWorldRotation(),
                SpaceType.Local => GlobalKit.GetCurrentGameObjectLocalRotation(),
                _ => Quaternion.identity
            };
        }

        protected override IAction GetAction()
        {
            // The entity is cached after the first lookup, so later changes to entityName have no
            // effect on this instance.
            if (_gameObject == null)
            {
                _gameObject = EntityFrameComponent.Instance.GetEntity<Transform>(entityName).gameObject;
            }

            return DOTweenAction.Allocate(() =>
                TweenExtension.GetRotateTween(_gameObject.transform, spaceType, rotationType,
                    targetAngle, targetRotation, time).SetEaseByType(configType, easeType, curve));
        }
    }
}
