// Stand-in for MRTK's (Mixed Reality Toolkit, HoloLens device toolkit) BoundingBox, written from the project's calls.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI
{
    /// <summary>
    /// Bounds around a target with scale/rotation handles; here only the settings the project makes.
    /// </summary>
    public class BoundingBox : MonoBehaviour
    {
        /// <summary>
        /// Settings only; no handles or box are built, unlike MRTK.
        /// </summary>
        public GameObject Target;
        public BoxCollider BoundsOverride;
        public Material BoxMaterial;
        public Material BoxGrabbedMaterial;
        public Material WireframeMaterial;
        public Material HandleMaterial;
        public Material HandleGrabbedMaterial;
        public float ScaleHandleSize;
        public float RotationHandleSize;
        public bool ShowScaleHandles = true;
        public bool ShowRotationHandleForX = true;
        public bool ShowRotationHandleForY = true;
        public bool ShowRotationHandleForZ = true;
    }
}
