/*
 * Incremental scale action node: it changes the local scale of an object found by full path by
 * incrementScale, using operatorType through TweenExtension.GetScaleIncrementTween. The object is
 * cached after its first lookup. The starting scale is read when the tween delegate runs.
 */
using DG.Tweening;
using QFramework;
using QFrameworkExtension;
using UnityEngine;
using XNode;

namespace Visualization
{
    [CreateNodeMenu("动作/物体控制/增量缩放动作")]
    public class ScaleIncrementActionNode : BaseActionNode
    {
        private GameObject _gameObject;
        public override string NodeName => "增量缩放动作";
        public ConfigType configType;
        public Ease easeType = Ease.Linear;
        public AnimationCurve curve;
        public float time;
        public OperatorType operatorType;
        public Vector3 incrementScale;
        public string gameObjectPath;

        private void GetObjectPath()
        {
            gameObjectPath = GlobalKit.GetCurrentGameObjectPath(gameObjectPath);
        }

        protected override IAction GetAction()
        {
            // If the lookup returns null, it is tried again on the next GetAction call.
            if (_gameObject == null)
            {
                _gameObject = GameObjectFinder.FindObjectByFullPath(gameObjectPath, true);
            }

            return DOTweenAction.Allocate(() => TweenExtension.GetScaleIncrementTween(_gameObject.transform, operatorType,
                incrementScale, time).SetEaseByType(configType, easeType, curve));
        }
    }
}
