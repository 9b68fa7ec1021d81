/*
 * Callback action that adds, reconfigures or removes the collider on a GameObject found by full
 * path when the action runs. With enableCollider off, the object's first Collider is destroyed.
 * With it on, JudgeAndGetCollider keeps a collider of the chosen type or replaces it. The switch
 * then copies only the settings that fit that shape: size for boxes, radius for spheres and
 * capsules, height for capsules, and the offset for every type except mesh colliders.
 */
using System;
using DG.Tweening;
using VallezaFramework;
using QFramework;
using QFrameworkExtension;
using TMPro;
using UnityEngine;
using XNode;
using EaseType = DG.Tweening.Ease;
using Ease = DG.Tweening.Ease;
using Sequence = DG.Tweening.Sequence;

namespace Visualization
{
	[CreateNodeMenu("动作/设置碰撞器")]
	public class ColliderActionNode : BaseActionNode
	{
		public bool   enableCollider;
		public string gameObjectPath;

		public ColliderType colliderType;

		public Vector3 colliderSize   = Vector3.one;
		public Vector3 colliderOffset = Vector3.zero;
		public float   colliderRadius = 0.5f;
		public float   colliderHeight = 2;

		public bool isTrigger;

		public override string NodeName => "设置碰撞器";

		private void GetObjectPath()
		{
			gameObjectPath = GlobalKit.GetCurrentGameObjectPath(gameObjectPath);
		}

		bool CanSetColliderSize   => enableCollider && colliderType == ColliderType.BoxCollider;
		bool CanSetColliderOffset => enableCollider && colliderType != ColliderType.MeshCollider;
		bool CanSetColliderRadius => enableCollider && colliderType is ColliderType.SphereCollider or ColliderType.CapsuleCollider;
		bool CanSetColliderHeight => enableCollider && colliderType == ColliderType.CapsuleCollider;

		protected override IAction GetAction()
		{
			return ActionKit.Callback(() =>
			                          {
				                          var go = gameObjectPath.FindObjectByFullPath();
				                          if (go == null)
					                          return;

				                          if (!enableCollider)
				                          {
					                          // GetComponent returns only the first Collider, so
					                          // an object that carries several keeps the others.
					                          if (go.GetComponent<Collider>())
						                          GameObject.DestroyImmediate(go.GetComponent<Collider>());
				                          }
				                          else
				                          {
					                          // After this call the collider's type matches
					                          // colliderType, so the case for that type runs.
					                          var collider = JudgeAndGetCollider(go, colliderType);
					                          switch (collider)
					                          {
						                          case BoxCollider boxCollider:
							                          boxCollider.size      = colliderSize;
							                          boxCollider.center    = colliderOffset;
							                          boxCollider.isTrigger = isTrigger;
							                          break;
						                          case CapsuleCollider capsuleCollider:
							                          capsuleCollider.radius    = colliderRadius;
							                          capsuleCollider.height    = colliderHeight;
							                          capsuleCollider.center    = colliderOffset;
							                          capsuleCollider.isTrigger = isTrigger;
							                          break;
						                          case SphereCollider sphereCollider:
							                          sphereCollider.radius    = colliderRadius;
							                          sphereCollider.center    = colliderOffset;
							                          sphereCollider.isTrigger = isTrigger;
							                          break;
						                          case MeshCollider meshCollider:
							                          // Unity lets a MeshCollider act as a trigger only
							                          // when it is convex, so convex is switched on
							                          // together with isTrigger.
							                          if (isTrigger)
							                          {
								                          meshCollider.convex    = true;
								                          meshCollider.isTrigger = true;
							                          }
							                          else
							                          {
								                          // Without a trigger the mesh collider is made
								                          // concave again, so it follows the full mesh shape.
								                          meshCollider.convex = false;
								                          meshCollider.isTrigger = false;
							                          }

							                          break;
					                          }
				                          }
			                          });
		}

		/// <summary>
		/// Returns a collider of the requested type on obj, reusing the existing one when it
		/// already matches and replacing it otherwise. Example: an object with a BoxCollider that
		/// is asked for a SphereCollider loses the box and gains a new sphere with Unity's default
		/// values. The caller then overwrites those values.
		/// </summary>
		private Collider JudgeAndGetCollider(GameObject obj, ColliderType type)
		{
			Collider AddColliderOfType(ColliderType targetType)
			{
				Collider collider = null;
				switch (targetType)
				{
					case ColliderType.MeshCollider:
						collider = obj.AddComponent<MeshCollider>();
						break;
					case ColliderType.BoxCollider:
						collider = obj.AddComponent<BoxCollider>();
						break;
					case ColliderType.SphereCollider:
						collider = obj.AddComponent<SphereCollider>();
						break;
					case ColliderType.CapsuleCollider:
						collider = obj.AddComponent<CapsuleCollider>();
						break;
					default:
						// Reached only for ColliderType values outside the four handled here; the
						// exception reports the outer type parameter.
						throw new ArgumentOutOfRangeException(nameof(type), type, null);
				}

				return collider;
			}

			bool IsCorrectColliderType(Collider collider, ColliderType targetType)
			{
				switch (targetType)
				{
					case ColliderType.MeshCollider:    return collider is MeshCollider;
					case ColliderType.BoxCollider:     return collider is BoxCollider;
					case ColliderType.SphereCollider:  return collider is SphereCollider;
					case ColliderType.CapsuleCollider: return collider is CapsuleCollider;
					// Unknown types never match, which sends the caller down the replace path.
					default:                           return false;
				}
			}

			var existingCollider = obj.GetComponent<Collider>();
			if (existingCollider != null && IsCorrectColliderType(existingCollider, type))
			{
				return existingCollider;
			}

			// DestroyImmediate is used rather than the deferred Destroy, so the old collider is
			// gone before the replacement is added. Later GetComponent<Collider> calls then see
			// only the new one.
			if (existingCollider != null)
				GameObject.DestroyImmediate(existingCollider);

			return AddColliderOfType(type);
		}
	}
}
