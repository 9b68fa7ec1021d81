/*
 * Builds slash-separated hierarchy paths: GetFullPath walks from an object up through its
 * transform parents and prepends each name, so the root comes first. The string overload of
 * GetCurrentGameObjectPath returns its input unchanged. The parameterless overload and the
 * position, rotation, scale and forward helpers return fixed values (empty string, zero, identity,
 * one, forward) without reading any object.
 */
using UnityEngine;

namespace Visualization
{
    public static class GlobalKit
    {
        public static string GetCurrentGameObjectPath()
        {
            return string.Empty;
        }
        public static string GetCurrentGameObjectPath(this string str)
        {
            return str;
        }
        /// <summary>
        /// For "Button" under "Panel" under the root "Canvas", the result is "Canvas/Panel/Button".
        /// A root object yields just its own name.
        /// </summary>
        public static string GetFullPath(this GameObject obj)
        {
            var path = obj.name;
            var parent = obj.transform;
            while (parent.parent != null)
            {
                parent = parent.parent;
                path = parent.name + "/" + path;
            }
            return path;
        }
        public static Vector3 GetCurrentGameObjectWorldPosition()
        {
            return Vector3.zero;
        }
        public static Vector3 GetCurrentGameObjectLocalPosition()
        {
            return Vector3.zero;
        }
        public static Vector3 GetCurrentGameObjectWorldAngles()
        {
            return Vector3.zero;
        }
        public static Vector3 GetCurrentGameObjectLocalAngles()
        {
            return Vector3.zero;
        }
        public static Quaternion GetCurrentGameObjectWorldRotation()
        {
            return Quaternion.identity;
        }
        public static Quaternion GetCurrentGameObjectLocalRotation()
        {
            return Quaternion.identity;
        }
        public static Vector3 GetCurrentGameObjectWorldScale()
        {
            return Vector3.one;
        }
        public static Vector3 GetCurrentGameObjectLocalScale()
        {
            return Vector3.one;
        }
        public static Vector3 GetCurrentGameObjectForward()
        {
            return Vector3.forward;
        }
    }
}
