/*
 * Starts the framework in Start. The framework components are added first, so each Awake sets its
 * Instance before anything uses it. Then every EntityItem is registered, the window map is rebuilt
 * (hiding each window), and StartComponent is called on every SceneComponent, inactive ones too,
 * after entities and windows are ready.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VallezaFramework
{
    /// <summary>
    /// 框架启动：创建框架组件，注册实体、窗口（隐藏）和场景组件，并启动场景组件
    /// </summary>
    public class GameRoot : MonoBehaviour
    {
        private void Start()
        {
            gameObject.AddComponent<EntityFrameComponent>();
            gameObject.AddComponent<AudioFrameComponent>();
            gameObject.AddComponent<UniTaskFrameComponent>();
            gameObject.AddComponent<SceneLoadFrameComponent>();
            gameObject.AddComponent<ListenerFrameComponent>();
            foreach (EntityItem entityItem in DataFrameComponent.Hierarchy_GetAllObjectsInScene<EntityItem>())
            {
                entityItem.AddToEntityList();
            }
            // Clearing first drops windows registered for an earlier scene.
            BaseWindow.ClearWindows();
            foreach (BaseWindow window in DataFrameComponent.Hierarchy_GetAllObjectsInScene<BaseWindow>())
            {
                BaseWindow.Register(window);
            }
            List<SceneComponent> sceneComponents = DataFrameComponent.Hierarchy_GetAllObjectsInScene<SceneComponent>();
            foreach (SceneComponent sceneComponent in sceneComponents)
            {
                sceneComponent.StartComponent();
            }
        }
    }
}
