// Stand-in for the QR tracking sample's QRCodesManager (HoloLens device toolkit), written from the project's calls.
using UnityEngine;

namespace QRTracking
{
    /// <summary>
    /// Tracks QR codes while tracking is on; a code seen (played in through
    /// <see cref="Microsoft.MixedReality.Toolkit.Wearer.SeeQRCode"/>) sets
    /// <see cref="isRecogniszeSucceed"/> and <see cref="QRContent"/> and is shown by the visualizer.
    /// </summary>
    public class QRCodesManager : MonoBehaviour
    {
        public static QRCodesManager Instance { get; private set; }

        public bool IsTracking { get; private set; }

        public bool isRecogniszeSucceed { get; private set; }

        public string QRContent { get; private set; }

        /// <summary>Raised for every code seen while tracking: content, position, rotation.</summary>
        internal event System.Action<string, Vector3, Quaternion> CodeSeen;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void StartQRTracking()
        {
            IsTracking = true;
        }

        public void StopQRTracking()
        {
            IsTracking = false;
        }

        internal void See(string content, Vector3 position, Quaternion rotation)
        {
            if (!IsTracking)
            {
                return;
            }
            isRecogniszeSucceed = true;
            QRContent = content;
            CodeSeen?.Invoke(content, position, rotation);
        }
    }
}
