/*
 * Incremental rotation action node: it rotates an object found by full path by incrementAngle or
 * incrementRotation, relative to the object's current rotation. The object is found once and
 * cached. Because the tween is built inside the delegate, the increment is applied to whatever
 * rotation the object has when the delegate is invoked.
 */
using DG.Tweening;
using QFramework;
using QFrameworkExtension;
using UnityEngine;
using XNode;

namespace Visualization
{
    [CreateNodeMenu("动作/物体控制/增量旋转动作")]
    public class RotateIncrementActionNode : BaseActionNode
    {
        private GameObject _gameObject;
        public override string NodeName => "增量旋转动作";
        public SpaceType spaceType;
        public ConfigType configType;
        public Ease easeType = Ease.Linear;
        public AnimationCurve curve;
        public float time;
        public RotationType rotationType;
        public Vector3 incrementAngle;
        public Quaternion incrementRotation;
        public string gameObjectPath;

        /// <summary>
        /// Replaces gameObjectPath with GlobalKit's path for the current object.
        /// </summary>
        private void GetObjectPath()
        {
            gameObjectPath = GlobalKit.GetCurrentGameObjectPath(gameObjectPath);
        }

        protected override IAction GetAction()
        {
            if (_gameObject == null)
            {
                _gameObject = GameObjectFinder.FindObjectByFullPath(gameObjectPath, true);
            }

            return DOTweenAction.Allocate(() =>
                TweenExtension.GetRotateIncrementTween(_gameObject.transform, spaceType, rotationType, incrementAngle,
                    incrementRotation, time).SetEaseByType(configType, easeType, curve));
        }
    }
}
