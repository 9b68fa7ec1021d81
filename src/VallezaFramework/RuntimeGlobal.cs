/*
 * Returns Unity's per-device writable data folder, Application.persistentDataPath, as the storage
 * root.
 */
using UnityEngine;

namespace VallezaFramework
{
    /// <summary>
    /// 运行时全局路径
    /// </summary>
    public static class RuntimeGlobal
    {
        /// <summary>
        /// 设备存储路径
        /// </summary>
        public static string GetDeviceStoragePath()
        {
            return Application.persistentDataPath;
        }
    }
}
