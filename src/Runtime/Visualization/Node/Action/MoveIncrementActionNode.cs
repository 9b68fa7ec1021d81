/*
 * Tween action that moves the object found at gameObjectPath by increment over time seconds, in
 * the chosen space and with the chosen easing. The object is found once and cached on the node.
 * The tween is built through a factory only when the DOTweenAction calls it.
 */
using DG.Tweening;
using QFramework;
using QFrameworkExtension;
using UnityEngine;
using UnityEngine.UI;
using XNode;
using EaseType = DG.Tweening.Ease;

namespace Visualization
{
	/// <summary>
	///     增量移动动作
	/// </summary>
	[CreateNodeMenu("动作/物体控制/增量移动动作")]
	public class MoveIncrementActionNode : BaseActionNode
	{
		private GameObject _gameObject;

		public SpaceType spaceType;

		public ConfigType configType;
		public EaseType   easeType = EaseType.Linear;

		public AnimationCurve curve;

		public float   time;
		public Vector3 increment;

		public string gameObjectPath;

		public override string NodeName => "增量移动动作";

		private void GetObjectPath()
		{
			gameObjectPath = GlobalKit.GetCurrentGameObjectPath(gameObjectPath);
		}

		protected override IAction GetAction()
		{
			if (_gameObject == null)
			{
				_gameObject = gameObjectPath.FindObjectByFullPath();
			}

			return DOTweenAction.Allocate(() => _gameObject.transform
			                                               .GetMoveIncrementTween(spaceType, increment, time)
			                                               .SetEaseByType(configType, easeType, curve));
		}
	}
}
