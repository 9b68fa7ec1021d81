/*
 * Keeps the last-awakened instance in a static field; its exit routine calls EndComponent on each
 * SceneComponent that DataFrameComponent.Hierarchy_GetAllObjectsInScene returns, then quits.
 */
using UnityEngine;

namespace VallezaFramework
{
    /// <summary>
    /// 场景退出
    /// </summary>
    public class SceneLoadFrameComponent : MonoBehaviour
    {
        public static SceneLoadFrameComponent Instance;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// 结束所有场景组件并退出
        /// </summary>
        public void SceneEsc()
        {
            foreach (SceneComponent sceneComponent in DataFrameComponent.Hierarchy_GetAllObjectsInScene<SceneComponent>())
            {
                sceneComponent.EndComponent();
            }
            // Unity ignores Application.Quit inside the editor, so there the components are only
            // ended.
            Application.Quit();
        }
    }
}
