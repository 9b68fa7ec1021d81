// Stand-in for the QR tracking sample's QRCodesVisualizer (HoloLens device toolkit), written from the project's calls.
using UnityEngine;

namespace QRTracking
{
    /// <summary>
    /// Puts <see cref="qrCodePrefab"/> into the scene <see cref="timeBefore"/> ms after it starts,
    /// then moves that object to every code seen and gives its <see cref="QRCode"/> the content.
    /// </summary>
    public class QRCodesVisualizer : MonoBehaviour
    {
        public GameObject qrCodePrefab;
        public int timeBefore;

        private QRCodesManager manager;
        private GameObject qrCodeObject;
        private float placeAt = -1f;
        private bool seen;
        private string seenContent;
        private Vector3 seenPosition;
        private Quaternion seenRotation;

        private void Start()
        {
            manager = QRCodesManager.Instance;
            if (manager != null)
            {
                manager.CodeSeen += OnCodeSeen;
            }
            if (timeBefore <= 0)
            {
                PlaceQRCodeObject();
            }
            else
            {
                placeAt = Time.time + timeBefore / 1000f;
            }
        }

        private void Update()
        {
            if (placeAt >= 0f && Time.time >= placeAt)
            {
                PlaceQRCodeObject();
            }
        }

        private void OnDestroy()
        {
            if (manager != null)
            {
                manager.CodeSeen -= OnCodeSeen;
            }
        }

        private void PlaceQRCodeObject()
        {
            placeAt = -1f;
            if (qrCodePrefab == null)
            {
                Debug.LogWarning("QRCodesVisualizer: no qrCodePrefab");
                return;
            }
            // Only one object is made, and each code seen moves it. The QR tracking sample's
            // visualizer instead makes a separate object for each code, keyed by the code's id.
            qrCodeObject = Instantiate(qrCodePrefab);
            if (seen)
            {
                ShowCode();
            }
        }

        private void OnCodeSeen(string content, Vector3 position, Quaternion rotation)
        {
            seen = true;
            seenContent = content;
            seenPosition = position;
            seenRotation = rotation;
            ShowCode();
        }

        private void ShowCode()
        {
            if (qrCodeObject == null)
            {
                return;
            }
            qrCodeObject.transform.position = seenPosition;
            qrCodeObject.transform.rotation = seenRotation;
            QRCode qrCode = qrCodeObject.GetComponent<QRCode>();
            if (qrCode != null)
            {
                qrCode.Content = seenContent;
            }
        }
    }
}
