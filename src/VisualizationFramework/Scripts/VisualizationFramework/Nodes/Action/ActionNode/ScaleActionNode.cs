/*
 * Scale action node: it tweens the local scale of an object found by full path to targetPoint over
 * time seconds, with preset or curve easing. The object is resolved on the first GetAction call
 * and kept.
 */
using DG.Tweening;
using QFramework;
using QFrameworkExtension;
using UnityEngine;
using XNode;

namespace Visualization
{
    [CreateNodeMenu("动作/物体控制/缩放动作")]
    public class ScaleActionNode : BaseActionNode
    {
        private GameObject _gameObject;
        public override string NodeName => "缩放动作";
        public ConfigType configType;
        public Ease easeType = Ease.Linear;
        public AnimationCurve curve;
        public float time;
        public Vector3 targetPoint;
        public string gameObjectPath;

        /// <summary>
        /// Fills targetPoint with the current object's local scale, which matches DOScale because
        /// DOScale tweens localScale.
        /// </summary>
        private void GetObjectScale()
        {
            targetPoint = GlobalKit.GetCurrentGameObjectLocalScale();
        }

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
                _gameObject.transform.DOScale(targetPoint, time).SetEaseByType(configType, easeType, curve));
        }
    }
}
