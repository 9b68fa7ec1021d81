/*
 * At component start, sets the outline width of every MeshOutline found in the scene: objects
 * whose name contains "rk" get the minimum 0.001, and all others get the inspector value, which is
 * limited to 0.001–1.
 */
using UnityEngine;
using Microsoft.MixedReality.Toolkit.Utilities;
using VallezaFramework;
using QFramework;
public class MeshOutlineSceneComponent : SceneComponent
{
    [Range(0.001f,1)]
    public float outlineWidth=0.001f;
    /// <summary> 场景组件启动方法 </summary>
    public override void StartComponent()
    {
        MeshOutline[] objects = DataFrameComponent.Hierarchy_GetAllObjectsInScene<MeshOutline>().ToArray();
        foreach(MeshOutline meshOutline in objects)
        {
            if (!meshOutline.gameObject.name.Contains("rk"))
            {
                meshOutline.OutlineWidth = outlineWidth;
            }
            else
            {
                meshOutline.OutlineWidth = 0.001f;
            }
        }
    }


    /// <summary>
    /// 场景组件结束方法
    /// </summary>
    public override void EndComponent()
    {
 
    }
}
