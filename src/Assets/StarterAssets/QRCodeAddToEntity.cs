/*
 * Registers this QR code object as a framework entity when it starts, then hides it until a scan
 * shows it.
 */
using VallezaFramework;
using UnityEngine;


    /// <summary>
    /// 二维码加入实体
    /// </summary>
    public class QRCodeAddToEntity : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// 在开始时添加到实体
        /// </summary>
        void Start()
        {
            GetComponent<EntityItem>().AddToEntityList();
            // ScanQRCodeSceneComponent displays "QRCode" again on the first successful
            // recognition.
            EntityFrameComponent.Instance.DisplayEntity(false, "QRCode");
        }
        private void OnDestroy()
        {
            //检查二维码是否被销毁
            Debug.Log("被摧毁了");
        }
    }
