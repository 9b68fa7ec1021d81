/*
 * Callback action that, when it runs, raises the show event on the report view held by
 * ListenerFrameComponent. The node has no settings of its own.
 */
using System;
using DG.Tweening;
using VallezaFramework;
using QFramework;
using TMPro;
using UnityEngine;
using XNode;
using EaseType = DG.Tweening.Ease;
using Ease = DG.Tweening.Ease;
using Sequence = DG.Tweening.Sequence;

namespace Visualization
{
	[CreateNodeMenu("自定义/显示实验报告")]
	public class ShowUIActionNode : BaseActionNode
	{
		public override string NodeName => "显示实验报告";

		protected override IAction GetAction()
		{
			return ActionKit.Callback(() =>
			                          {
				                          ListenerFrameComponent.Instance.report.ShowThisViewEvent();
			                          });
		}
	}

	[Serializable]
	public class ShowUIObject { }
}
