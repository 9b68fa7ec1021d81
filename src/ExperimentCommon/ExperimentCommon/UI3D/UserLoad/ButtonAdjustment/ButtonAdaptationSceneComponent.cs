/*
 * Fits an MRTK button to a UI image and turns a target object into a touchable, outlined, bounded
 * item. UIAdaptation scales and places the Interactable from the image rect. Assemble adds any
 * missing components one at a time and configures them with the assigned materials. Center moves a
 * transform to the average position of a list of transforms.
 */
using Cysharp.Threading.Tasks;
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ButtonAdaptationSceneComponent : SceneComponent
{
    /// <summary>
    /// Button的Mesh Outline是否显示
    /// </summary>
    public bool isMeshOutline = true;

    /// <summary>
    /// 用于交互的Interactable
    /// </summary>
    public Interactable interactable;

    /// <summary>
    /// 用于适配的UI
    /// </summary>
    public Image image;

    /// <summary>
    /// 用于装配的物体
    /// </summary>
    public GameObject target;

    public Material meshOutlineMaterial;
    public Material boxMaterial;
    public Material BoxGrabbedMaterial;
    public Material wireframeMaterial;
    public Material handleMaterial;
    public Material handleGrabbedMaterial;

    /// <summary>
    /// 使Interactable大小具有与UI大小相同
    /// </summary>
    public void UIAdaptation()
    {
        // Width and height are divided by 32 and multiplied by 1000, so a 64 by 32 rect gives a
        // scale of 2000 by 1000, with depth fixed at 1000.
        interactable.gameObject.transform.localScale = new Vector3(image.rectTransform.rect.width / 32 * 1000, image.rectTransform.rect.height / 32 * 1000, 1000);
        // The button sits 16 local units in front of the image on z.
        interactable.transform.localPosition = image.transform.localPosition + new Vector3(0, 0, -16);
        // The Interactable must have children named SeeItSayItLabel, BackPlate and IconAndText,
        // because Find returns null for a missing child and SetActive would then throw.
        interactable.transform.Find("SeeItSayItLabel").gameObject.SetActive(false);
        interactable.transform.Find("BackPlate").gameObject.SetActive(false);
        interactable.transform.Find("IconAndText").gameObject.SetActive(false);
    }

    /// <summary>
    /// 装载组件
    /// </summary>
    public async void Assemble()
    {
        // Each component missing from the target is added and a frame is awaited before moving on;
        // components that already exist are kept and reconfigured.
        if (!target.GetComponent<EntityItem>())
        {
            target.AddComponent<EntityItem>();
            await UniTask.NextFrame();
        }
        if (isMeshOutline)
        {
            if (!target.GetComponent<MeshOutline>())
            {
                target.AddComponent<MeshOutline>();
                await UniTask.NextFrame();
            }
            target.GetComponent<MeshOutline>().OutlineMaterial = meshOutlineMaterial;
        }
        if (!target.GetComponent<Interactable>())
        {
            target.AddComponent<Interactable>();
            await UniTask.NextFrame();
        }
        Interactable comp = target.GetComponent<Interactable>();
        // Clearing first leaves exactly one touch receiver, so calling Assemble again does not
        // stack receivers.
        comp.InteractableEvents.Clear();
        comp.InteractableEvents.Add(new InteractableEvent() { ReceiverType = typeof(InteractableOnTouchReceiver) });
        if (!target.GetComponent<BoundingBox>())
        {
            target.AddComponent<BoundingBox>();
            await UniTask.NextFrame();
        }
        BoundingBox boundingBox = target.GetComponent<BoundingBox>();
        boundingBox.Target = target;
        boundingBox.BoundsOverride = target.GetComponent<BoxCollider>();
        boundingBox.BoxMaterial = boxMaterial;
        boundingBox.BoxGrabbedMaterial = BoxGrabbedMaterial;
        boundingBox.WireframeMaterial = wireframeMaterial;
        boundingBox.HandleMaterial = handleMaterial;
        boundingBox.HandleGrabbedMaterial = handleGrabbedMaterial;
        // Handle sizes are zero and every scale and rotation handle is hidden, so no scale or
        // rotation handles appear.
        boundingBox.ScaleHandleSize = 0;
        boundingBox.RotationHandleSize = 0;
        boundingBox.ShowScaleHandles = false;
        boundingBox.ShowRotationHandleForX = false;
        boundingBox.ShowRotationHandleForY = false;
        boundingBox.ShowRotationHandleForZ = false;
        if (!target.GetComponent<NearInteractionTouchableVolume>())
        {
            target.AddComponent<NearInteractionTouchableVolume>();
        }
    }

    #region Frame
    public override void StartComponent()
    {
        
    }

    public override void EndComponent()
    {
        
    }
    #endregion

    /// <summary>
    /// 将目标放置在所有物体的中心
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="target"></param>
    public void Center(List<Transform> obj,Transform target)
    {
        Vector3 center = Vector3.zero;
        foreach (Transform child in obj)
        {
            center += child.position;
        }
        // An empty list divides a zero vector by zero and gives NaN coordinates.
        target.transform.position = center / obj.Count;
    }
}
