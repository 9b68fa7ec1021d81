/*
 * Holds the entities registered by EntityItem, keyed by object name with "(Clone)" removed.
 * GetEntity returns a component of a named entity, logging and returning default when the name is
 * unknown or its object was destroyed. DisplayEntity and GetEntityState build on it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VallezaFramework
{
    /// <summary>
    /// 实体管理：按名称查找、显示、隐藏实体
    /// </summary>
    public class EntityFrameComponent : MonoBehaviour
    {
        public static EntityFrameComponent Instance;

        private readonly Dictionary<string, EntityItem> entities = new Dictionary<string, EntityItem>();

        private void Awake()
        {
            Instance = this;
        }

        public void AddEntity(EntityItem entityItem)
        {
            // "Valve(Clone)" is stored as "Valve"; a later entity with the same name replaces the
            // earlier one.
            entities[entityItem.gameObject.name.Replace("(Clone)", "")] = entityItem;
        }

        public T GetEntity<T>(string entityName)
        {
            if (!entities.TryGetValue(entityName, out EntityItem entityItem) || entityItem == null)
            {
                Debug.LogError("找不到实体:" + entityName);
                return default;
            }
            return entityItem.GetComponent<T>();
        }

        public void DisplayEntity(bool isShow, params string[] entityNames)
        {
            foreach (string entityName in entityNames)
            {
                EntityItem entityItem = GetEntity<EntityItem>(entityName);
                if (entityItem != null)
                {
                    entityItem.gameObject.SetActive(isShow);
                }
            }
        }

        public bool GetEntityState(string entityName)
        {
            EntityItem entityItem = GetEntity<EntityItem>(entityName);
            // Uses activeSelf, so an entity under an inactive parent still reports true.
            return entityItem != null && entityItem.gameObject.activeSelf;
        }
    }
}
