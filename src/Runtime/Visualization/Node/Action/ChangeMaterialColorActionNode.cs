/*
 * Callback action that looks up a GameObject by its full hierarchy path when it runs and sets the
 * colour of its Renderer's material. A missing object is skipped silently, while an object without
 * a Renderer logs an error.
 */
using DG.Tweening;
using VallezaFramework;
using QFramework;
using QFrameworkExtension;
using TMPro;
using UnityEngine;
using XNode;
using EaseType = DG.Tweening.Ease;
using Sequence = DG.Tweening.Sequence;

namespace Visualization
{
	/// <summary>
	///     修改材质颜色
	/// </summary>
	[CreateNodeMenu("动作/修改材质颜色")]
	public class ChangeMaterialColorActionNode : BaseActionNode
	{
		public Color  color;
		public string gameObjectPath;

		public override string NodeName => "修改材质颜色";

		private void GetObjectPath()
		{
			gameObjectPath = GlobalKit.GetCurrentGameObjectPath(gameObjectPath);
		}

		protected override IAction GetAction()
		{
			return ActionKit.Callback(() =>
			                          {
				                          var obj = gameObjectPath.FindObjectByFullPath();
				                          if (obj == null)
					                          return;

				                          var renderer = obj.GetComponent<Renderer>();
				                          if (renderer != null)
				                          {
					                          // Reading Renderer.material gives this renderer its
					                          // own material instance, so other objects sharing
					                          // the material keep their colour.
					                          renderer.material.color = color;
				                          }
				                          else
				                          {
					                          $"{gameObjectPath}找不到Renderer组件请检查！".LogError();
				                          }
			                          });
		}
	}
}
