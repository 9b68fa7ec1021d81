// Replacement for QFramework's small extensions (As, GetOrAddComponent, Show, string logging), written from the project's calls.
using UnityEngine;

namespace QFramework
{
    public static class QFrameworkExtensions
    {
        /// <summary>The object as T, or null.</summary>
        public static T As<T>(this object self) where T : class
        {
            return self as T;
        }

        public static T GetOrAddComponent<T>(this GameObject self) where T : Component
        {
            var component = self.GetComponent<T>();
            return component != null ? component : self.AddComponent<T>();
        }

        public static T GetOrAddComponent<T>(this Component self) where T : Component
        {
            return self.gameObject.GetOrAddComponent<T>();
        }

        public static GameObject Show(this GameObject self)
        {
            self.SetActive(true);
            return self;
        }

        public static void LogInfo(this string self) => Debug.Log(self);
        public static void LogWarning(this string self) => Debug.LogWarning(self);
        public static void LogError(this string self) => Debug.LogError(self);
    }
}
