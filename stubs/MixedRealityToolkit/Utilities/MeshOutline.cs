// Stand-in for MRTK's (Mixed Reality Toolkit, HoloLens device toolkit) MeshOutline, written from the project's calls.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    /// <summary>
    /// Outline drawn around a mesh: its material and width.
    /// </summary>
    public class MeshOutline : MonoBehaviour
    {
        public Material OutlineMaterial;
        public float OutlineWidth = 0.01f;
    }
}
