/*
 * Collects all components of T, where T may be an interface, from every root of the active scene,
 * inactive objects included, root by root.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace VallezaFramework
{
    /// <summary>
    /// 场景数据查询
    /// </summary>
    public static class DataFrameComponent
    {
        /// <summary>
        /// 场景中所有该类型（或接口）的组件，包括未激活的物体
        /// </summary>
        public static List<T> Hierarchy_GetAllObjectsInScene<T>()
        {
            List<T> result = new List<T>();
            foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                result.AddRange(root.GetComponentsInChildren<T>(true));
            }
            return result;
        }
    }
}
