// Replacement for QFramework's Singleton<T>, written from the project's calls.
using System;
using System.Reflection;

namespace QFramework
{
    /// <summary>One lazily created instance, made through T's private parameterless constructor.</summary>
    public abstract class Singleton<T> where T : Singleton<T>
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance != null) return _instance;
                var constructor = typeof(T).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null,
                    Type.EmptyTypes, null);
                if (constructor == null)
                    throw new InvalidOperationException($"{typeof(T).Name} needs a private parameterless constructor");
                _instance = (T)constructor.Invoke(null);
                return _instance;
            }
        }
    }
}
