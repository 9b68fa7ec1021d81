/*
 * Drives QR code tracking and passes recognition results to every IQRCode implementation found in
 * the scene. StartComponent collects those implementations and makes sure a QRCodesManager with a
 * QRCodesVisualizer exists. StartQRTracking and StopQRTracking are reached from ScanQRCodeTips.
 * Each frame, Update reads the manager's recognition flag and content. The first success shows the
 * "QRCode" entity and, after 500 ms, calls FirstScan on every listener; later successes call
 * UpdateScan. Every frame also pushes the flag and content to all listeners.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.UI;
using QFramework;
using QRTracking;
using System;
using System.Collections.Generic;
using UnityEngine;
using XNode;

/// <summary>
/// 扫描二维码场景控制器
/// </summary>
public class ScanQRCodeSceneComponent : SceneComponent
{
    private Interactable ScanQRCodeSure;
    /// <summary>
    /// 是否初始化
    /// </summary>
    private bool Init = false;
    /// <summary>
    /// 是否第一次扫描
    /// </summary>
    [SerializeField] private bool isFirstScan = false;

    /// <summary>
    /// Filled in StartComponent; Update and ScanSuccess iterate it.
    /// </summary>
    public List<IQRCode> qrCode=new List<IQRCode>();
    /// <summary>
    /// Prefab passed to QRCodesVisualizer.qrCodePrefab by StartComponent.
    /// </summary>
    public GameObject quCodePre;
    public override async void StartComponent()
    {
        qrCode = DataFrameComponent.Hierarchy_GetAllObjectsInScene<IQRCode>();
        QRManagerInit(quCodePre, 0);
    }

    /// <summary>
    /// 开始追踪
    /// </summary>
    [AddListenerEvent]
    private void StartQRTracking()
    {
        QRCodesManager.Instance.StartQRTracking();
    }

    /// <summary>
    /// 停止追踪
    /// </summary>
    [AddListenerEvent]
    private void StopQRTracking()
    {
        QRCodesManager.Instance.StopQRTracking();
    }

    /// <summary>
    /// 初始化二维码管理器
    /// </summary>
    public void QRManagerInit(GameObject qrcode, int timeBefore)
    {
        // Reuses a manager already in the scene; otherwise it creates one under
        // "MixedRealitySceneContent", which must exist, since Find would return null and the
        // .transform access would throw.
        QRCodesManager qRCodesManager = GameObject.FindObjectOfType<QRCodesManager>();
        if (qRCodesManager == null)
        {
            qRCodesManager = new GameObject("QRCodesManager").AddComponent<QRCodesManager>();
            qRCodesManager.transform.SetParent(GameObject.Find("MixedRealitySceneContent").transform);
        }
        // The visualizer sits on the manager's object and gets the prefab and timeBefore from the
        // caller (0 from StartComponent).
        qRCodesManager.gameObject.AddComponent<QRCodesVisualizer>();
        qRCodesManager.gameObject.GetComponent<QRCodesVisualizer>().qrCodePrefab = qrcode;
        qRCodesManager.gameObject.GetComponent<QRCodesVisualizer>().timeBefore = timeBefore;
    }

    [AddListenerEvent]
    private bool GetInit()
    {
        return Init;
    }
    [AddListenerEvent]
    public override void EndComponent()
    {
    }
    [AddListenerEvent]
    private bool GetIsFirstScan()
    {
        return isFirstScan;
    }

    private async void Update()
    {
        // Nothing runs until the manager singleton exists.
        if (QRCodesManager.Instance == null) return;
        if (qrCode == null) { Debug.Log("qrCode==Null");return; }
        if (QRCodesManager.Instance.isRecogniszeSucceed)
        {
            if (!isFirstScan)
            {
                // Set before the await, so frames during the 500 ms delay take the UpdateScan
                // branch instead of repeating the first-scan path.
                isFirstScan = true;
                DisplayEntity(true, "QRCode");
                // FirstScan listeners run 500 ms after the entity is shown;
                // ScanQRCodeTips.FirstScan reparents Env under that entity.
                await UniTask.Delay(500);
                Debug.Log("显示" + GetEntity<QRCode>("QRCode").transform.position.ToString());
                Debug.Log("eulerAngles" + GetEntity<QRCode>("QRCode").transform.eulerAngles.ToString());
                ScanSuccess();
            }
            else
            {
                foreach (IQRCode qrcode in qrCode)
                {
                    qrcode.UpdateScan(QRCodesManager.Instance.QRContent);
                }
            }
        }
        // Runs every frame, recognized or not, so listeners also receive false.
        foreach (IQRCode qrcode in qrCode)
        {
            qrcode.IsRecogniszeSucceed(QRCodesManager.Instance.isRecogniszeSucceed);
        }
        foreach (IQRCode qrcode in qrCode)
        {
            qrcode.QRContent(QRCodesManager.Instance.QRContent);
        }
    }
    private void ScanSuccess()
    {
        foreach (IQRCode qrcode in qrCode)
        {
            qrcode.FirstScan(QRCodesManager.Instance.QRContent);
        }
    }
}
