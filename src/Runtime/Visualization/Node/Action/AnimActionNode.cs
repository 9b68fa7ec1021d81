/*
 * Graph node that turns its serialized clip settings into a new AnimAction each time its action is
 * requested. The defaults play the whole clip once at normal speed.
 */
using DG.Tweening;
using QFramework;
using UnityEngine;
using XNode;

namespace Visualization
{
	/// <summary>
	///     动画
	/// </summary>
	[CreateNodeMenu("动作/动画播放")]
	public class AnimActionNode : BaseActionNode
	{
		public string entityName;
		public string animName;
		public bool   isPlay = true;

		public float animSpeed     = 1;
		public float startProgress = 0;
		public float endProgress   = 1;
		public bool  isLoop        = false;

		public override string NodeName => "动画播放";

		protected override IAction GetAction()
		{
			return AnimAction.Allocate(entityName, animName, animSpeed, startProgress, endProgress, isLoop, isPlay);
		}
	}
}
