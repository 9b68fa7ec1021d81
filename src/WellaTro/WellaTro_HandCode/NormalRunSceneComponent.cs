/*
 * Scene component whose start and end hooks are both empty, so it does nothing when the scene
 * runs.
 */
using UnityEngine;
using VallezaFramework;
using QFramework;
using DG.Tweening;
public class NormalRunSceneComponent : SceneComponent
{

    /// <summary> 场景组件启动方法 </summary>
    public override void StartComponent()
    {

    }


    /// <summary>
    /// 场景组件结束方法
    /// </summary>
    public override void EndComponent()
    {

    }
}
