// Stand-in for the QR tracking sample's QRCode (HoloLens device toolkit), written from the project's calls.
using UnityEngine;

namespace QRTracking
{
    /// <summary>
    /// The object placed where a QR code is seen; holds the code's content.
    /// </summary>
    public class QRCode : MonoBehaviour
    {
        public string Content { get; internal set; }
    }
}
