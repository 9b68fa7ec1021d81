/*
 * Callback action that shows or hides the entity named HintText. When showing, it also sets that
 * entity's Text content and colour.
 */
using System;
using DG.Tweening;
using VallezaFramework;
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XNode;
using EaseType = DG.Tweening.Ease;
using Ease = DG.Tweening.Ease;
using Sequence = DG.Tweening.Sequence;

namespace Visualization
{
	/// <summary>
	///     文字提示
	/// </summary>
	[CreateNodeMenu("自定义/文字提示")]
	public class ShowTipActionNode : BaseActionNode
	{
		public bool   isShow;
		public string content;
		public Color  color;

		public override string NodeName => "文字提示";

		protected override IAction GetAction()
		{
			return ActionKit.Callback(() =>
			                          {
				                          EntityFrameComponent.Instance.DisplayEntity(isShow, "HintText");
				                          // Text and colour are set only when showing, so hiding
				                          // leaves the last content in place for the next show.
				                          if (isShow)
				                          {
					                          // The entity is looked up again for each of the two
					                          // assignments.
					                          EntityFrameComponent.Instance.GetEntity<Text>("HintText").text  = content;
					                          EntityFrameComponent.Instance.GetEntity<Text>("HintText").color = color;
				                          }
			                          });
		}
	}

	[Serializable]
	public class ShowTipObject
	{
		public bool   isShow;
		public string content;
		public Color  Color;
	}
}
