/*
 * Shows the "EnvMove" entity while a palm-up hand is tracked and hides it when the last hand is
 * lost. At start it takes the HandConstraintPalmUp solver from the "HandMenu" entity and
 * subscribes to its first-detected and last-lost events. Showing is skipped unless "Env" is
 * already displayed. The IQRCode callbacks it receives from the scan component are left empty.
 */
using DG.Tweening;
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 手掌菜单场景控制器
/// </summary>
public class HandMenuSceneComponent : SceneComponent, IQRCode
{
    /// <summary>
    /// 手掌模型
    /// </summary>
    private HandConstraintPalmUp handConstraintPalmUp;

    public override void StartComponent()
    {
        // Must be assigned before OnAddListener, which dereferences this field.
        this.handConstraintPalmUp = GetEntity<HandConstraintPalmUp>("HandMenu");
        OnAddListener();
    }
    public override void EndComponent()
    {
    }
    [AddListenerEvent]
    private void OnAddListener()
    {
        this.handConstraintPalmUp.OnFirstHandDetected.AddListener(OnFirstHandDetected);
        this.handConstraintPalmUp.OnLastHandLost.AddListener(OnLastHandLost);
    }

    /// <summary>
    /// 当最后一个手掌丢失的事件
    /// </summary>
    private void OnLastHandLost()
    {
        DisplayEntity(false, "EnvMove");
    }

    /// <summary>
    /// 当第一个手掌被检测的事件
    /// </summary>
    private async void OnFirstHandDetected()
    {
        // While the environment itself is hidden, for example after ModelSelect.Init hides "Env",
        // the move control stays hidden too.
        if (GetEntityState("Env"))
        {
            DisplayEntity(true, "EnvMove");
        }
    }
    [AddListenerEvent]
    private void OnRemoveListener()
    {
        // Detaches the same two handlers that OnAddListener attached.
        this.handConstraintPalmUp.OnFirstHandDetected.RemoveListener(OnFirstHandDetected);
        this.handConstraintPalmUp.OnLastHandLost.RemoveListener(OnLastHandLost);
    }

    public void FirstScan(string scanContent)
    {
    }

    public void UpdateScan(string scanContent)
    {
    }

    public void IsRecogniszeSucceed(bool isRecogniszeSucceed)
    {
    }

    public void QRContent(string QRContent)
    {
    }
}
