/*
 * Tween action that moves an entity to targetPoint over time seconds, in world or local space.
 * configType chooses between a DOTween ease and a custom curve. The entity's GameObject is looked
 * up once and cached on the node.
 */
using DG.Tweening;
using VallezaFramework;
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using XNode;
using EaseType = DG.Tweening.Ease;
using SpaceType = Visualization.SpaceType;

namespace Visualization
{
	/// <summary>
	///     移动动作
	/// </summary>
	[CreateNodeMenu("动作/物体控制/移动动作")]
	public class MoveActionNode : BaseActionNode
	{
		private GameObject _gameObject;

		public SpaceType spaceType;

		public ConfigType configType;
		public EaseType   easeType = EaseType.Linear;

		public AnimationCurve curve;

		public float time;

		public Vector3 targetPoint;

		public string entityName;

		public override string NodeName => "移动动作";

		private void GetObjectPosition()
		{
			targetPoint = spaceType switch
			{
				SpaceType.World => GlobalKit.GetCurrentGameObjectWorldPosition(),
				SpaceType.Local => GlobalKit.GetCurrentGameObjectLocalPosition(),
				_               => Vector3.zero
			};
		}

		protected override IAction GetAction()
		{
			if (_gameObject == null)
			{
				_gameObject = EntityFrameComponent.Instance.GetEntity<Transform>(entityName).gameObject;
			}

			// The tween comes from a factory lambda, so it is created when the DOTweenAction calls
			// it rather than while the graph is being built.
			return DOTweenAction.Allocate(() => _gameObject.transform
			                                               .GetMoveTween(spaceType, targetPoint, time)
			                                               .SetEaseByType(configType, easeType, curve));
		}
	}
}
