/*
 * Marks an object as an entity. Registering needs EntityFrameComponent.Instance set first, which
 * GameRoot does.
 */
using UnityEngine;

namespace VallezaFramework
{
    /// <summary>
    /// 实体标记：场景中带有此组件的物体按名称注册为实体
    /// </summary>
    public class EntityItem : MonoBehaviour
    {
        /// <summary>
        /// 加入实体列表
        /// </summary>
        public void AddToEntityList()
        {
            EntityFrameComponent.Instance.AddEntity(this);
        }
    }
}
