/*
 * Builds a one-shot action that shows or hides a list of named entities when it runs. Each
 * ActiveObject entry pairs an entity name with a show or hide choice. The callback walks the list
 * in order and calls DisplayEntity once per entry.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using VallezaFramework;
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XNode;

namespace Visualization
{
	/// <summary>
	///     物体显隐
	/// </summary>
	[CreateNodeMenu("动作/物体控制/物体显隐")]
	public class ActiveActionNode : BaseActionNode
	{
		public List<ActiveObject> activeObjects = new List<ActiveObject>();

		public override string NodeName => "物体显隐";

		protected override IAction GetAction()
		{
			return ActionKit.Callback(() =>
			                          {
				                          foreach (var activeObject in activeObjects)
				                          {
					                          // Only ActiveType.Show passes true; any other
					                          // ActiveType hides the entity.
					                          EntityFrameComponent.Instance.DisplayEntity(
						                          activeObject.activeType == ActiveType.Show,
						                          activeObject.entityName
					                          );
				                          }
			                          });
		}
	}

	[Serializable]
	public class ActiveObject
	{
		public ActiveType activeType;
		public string     entityName;
	}
}
