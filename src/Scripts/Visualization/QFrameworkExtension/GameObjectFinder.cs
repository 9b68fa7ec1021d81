/*
 * Finds a scene object from a path whose first segment names a root of the active scene; the rest
 * is passed to Transform.Find. If a root has the right name but no such child, or the match is
 * inactive while includeInactive is false, the search continues with later roots.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QFrameworkExtension
{
    /// <summary>
    /// 按完整路径（根物体名/子物体名/...）查找物体
    /// </summary>
    public static class GameObjectFinder
    {
        public static GameObject FindObjectByFullPath(string fullPath, bool includeInactive)
        {
            if (string.IsNullOrEmpty(fullPath))
            {
                return null;
            }
            // The path is split at most once: "UI/Login/Account" gives ["UI", "Login/Account"].
            string[] names = fullPath.Split(new[] { '/' }, 2);
            foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                if (root.name != names[0])
                {
                    continue;
                }
                Transform target = names.Length == 1 ? root.transform : root.transform.Find(names[1]);
                if (target != null && (includeInactive || target.gameObject.activeInHierarchy))
                {
                    return target.gameObject;
                }
            }
            // Logs and returns null when no root yields a match. An empty path returns null
            // without logging.
            Debug.LogError("找不到物体:" + fullPath);
            return null;
        }

        public static GameObject FindObjectByFullPath(this string fullPath)
        {
            return FindObjectByFullPath(fullPath, true);
        }
    }
}
