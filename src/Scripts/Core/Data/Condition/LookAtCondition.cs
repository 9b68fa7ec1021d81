/*
 * Tests whether a target lies inside a rectangular view cone in front of an origin object. The
 * horizontal and vertical fields of view are full angles in degrees. Pooled instances are filled
 * by one of four Allocate overloads, which take the origin and target either as scene paths or as
 * live objects, or aim at a fixed world point. OnStart resolves any object that is still missing
 * from its path. OnCondition then measures two angles between the origin's forward axis and the
 * target direction and checks each against half of its field of view.
 */
using QFramework;
using QFrameworkExtension;
using UnityEngine;

namespace Visualization {
    public class LookAtCondition : BaseCondition {
        /// <summary>
        /// Pool shared by every instance, built with a factory lambda, no reset callback and an
        /// initial count of 5.
        /// </summary>
        private static SimpleObjectPool<LookAtCondition> _simpleObjectPool =
            new SimpleObjectPool<LookAtCondition>(() => { return new LookAtCondition(); }, null, 5);

        /// <summary>
        /// Hands the per-instance IsTakeNot flag to the base class through its TakeNot override.
        /// </summary>
        protected override bool TakeNot => IsTakeNot;

        private bool IsTakeNot { get; set; }
        private string GameObjectPath { get; set; }
        private LookAtTargetType LookAtTargetType { get; set; }
        private Vector3 TargetPoint { get; set; }
        private string TargetPath { get; set; }
        private float HorizontalFov { get; set; }
        private float VerticalFov { get; set; }

        /// <summary>
        /// Origin and Target are the resolved scene objects; they are either passed straight to an
        /// Allocate overload or looked up in OnStart.
        /// </summary>
        private GameObject Origin { get; set; }
        private GameObject Target { get; set; }


        /// <summary>
        /// Path-based form: it stores only paths, so both objects are looked up later in OnStart;
        /// TargetPoint is used only when the target type is not GameObject.
        /// </summary>
        public static LookAtCondition Allocate(string gameObjectPath, LookAtTargetType lookAtTargetType,
            Vector3 targetPoint, string targetPath,
            float horizontalFov, float verticalFov, bool isTakeNot = false) {
            var condition = _simpleObjectPool.Allocate();
            condition.GameObjectPath = gameObjectPath;
            condition.LookAtTargetType = lookAtTargetType;
            condition.TargetPoint = targetPoint;
            condition.TargetPath = targetPath;
            condition.HorizontalFov = horizontalFov;
            condition.VerticalFov = verticalFov;
            condition.IsTakeNot = isTakeNot;
            return condition;
        }

        /// <summary>
        /// Takes the origin as a live object; when the type is GameObject, the target is still
        /// looked up from targetPath in OnStart.
        /// </summary>
        public static LookAtCondition Allocate(GameObject gameObject, LookAtTargetType lookAtTargetType,
            Vector3 targetPoint, string targetPath,
            float horizontalFov, float verticalFov, bool isTakeNot = false) {
            var condition = _simpleObjectPool.Allocate();
            condition.Origin = gameObject;
            condition.LookAtTargetType = lookAtTargetType;
            condition.TargetPoint = targetPoint;
            condition.TargetPath = targetPath;
            condition.HorizontalFov = horizontalFov;
            condition.VerticalFov = verticalFov;
            condition.IsTakeNot = isTakeNot;
            return condition;
        }

        /// <summary>
        /// Fixes the target type to GameObject and supplies both objects, so OnStart looks up
        /// nothing unless one of them is null.
        /// </summary>
        public static LookAtCondition Allocate(GameObject origin, GameObject target,
            float horizontalFov, float verticalFov, bool isTakeNot = false) {
            var condition = _simpleObjectPool.Allocate();
            condition.LookAtTargetType = LookAtTargetType.GameObject;
            condition.Origin = origin;
            condition.Target = target;
            condition.HorizontalFov = horizontalFov;
            condition.VerticalFov = verticalFov;
            condition.IsTakeNot = isTakeNot;
            return condition;
        }

        /// <summary>
        /// Fixes the target type to Point; OnCondition then never reads Target.
        /// </summary>
        public static LookAtCondition Allocate(GameObject origin, Vector3 targetPoint,
            float horizontalFov, float verticalFov, bool isTakeNot = false) {
            var condition = _simpleObjectPool.Allocate();
            condition.LookAtTargetType = LookAtTargetType.Point;
            condition.Origin = origin;
            condition.TargetPoint = targetPoint;
            condition.HorizontalFov = horizontalFov;
            condition.VerticalFov = verticalFov;
            condition.IsTakeNot = isTakeNot;
            return condition;
        }

        /// <summary>
        /// Fills in only objects that are still null, so objects given to Allocate are kept. A
        /// target path is resolved only for the GameObject target type, because a point target
        /// needs no object.
        /// </summary>
        protected override void OnStart() {
            //延时查找
            if (Origin == null) {
                Origin = GameObjectFinder.FindObjectByFullPath(GameObjectPath, true);
            }

            //延时查找目标点位置
            if (Target == null) {
                if (LookAtTargetType == LookAtTargetType.GameObject) {
                    Target = GameObjectFinder.FindObjectByFullPath(TargetPath, true);
                }
            }
        }

        protected override bool OnCondition() {
            // Without an origin there is no forward axis to measure from, so the condition fails
            // instead of throwing.
            if (Origin == null) {
                return false;
            }

            if (LookAtTargetType == LookAtTargetType.GameObject && Target == null) {
                return false;
            }

            // A GameObject target is read at its current position on every call, so a moving
            // target is tracked; any other type uses the fixed TargetPoint.
            var targetPosition = LookAtTargetType == LookAtTargetType.GameObject
                ? Target.transform.position
                : TargetPoint;
            var forward = Origin.transform.forward;
            var targetDir = (targetPosition - Origin.transform.position).normalized;
            var right = Origin.transform.right;
            var up = Origin.transform.up;
            // Projecting onto the plane normal to up removes the vertical part of the direction,
            // leaving the sideways offset. Projecting onto the plane normal to right, on the next
            // line, leaves the up-down offset. Example: with horizontalFov 90, a target 30° to the
            // right gives angleX 30 ≤ 45 and passes, while 50° gives 50 > 45 and fails.
            var angleX = Vector3.Angle(forward, Vector3.ProjectOnPlane(targetDir, up));
            var angleY = Vector3.Angle(forward, Vector3.ProjectOnPlane(targetDir, right));
            // Each field of view is a full width split evenly about forward, hence the halving; a
            // value of 360 accepts any angle, since Vector3.Angle never exceeds 180.
            var conditionX = angleX <= HorizontalFov / 2;
            var conditionY = angleY <= VerticalFov / 2;

            return conditionX && conditionY;
        }
    }
}
