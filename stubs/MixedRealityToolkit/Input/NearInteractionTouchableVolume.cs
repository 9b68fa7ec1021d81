// Stand-in for MRTK's (Mixed Reality Toolkit, HoloLens device toolkit) NearInteractionTouchableVolume, written from the project's calls.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    /// <summary>
    /// Marks an object's collider volume as touchable by the finger; the project only adds it.
    /// </summary>
    public class NearInteractionTouchableVolume : MonoBehaviour
    {
    }
}
