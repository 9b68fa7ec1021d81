// Replacement for QFramework's SimpleObjectPool<T>, written from the project's calls.
using System;
using System.Collections.Generic;

namespace QFramework
{
    public class SimpleObjectPool<T>
    {
        private readonly Stack<T> _cache = new Stack<T>();
        private readonly Func<T> _factory;
        /// <summary>
        /// This is stored but never called here; QFramework's pool runs it in Recycle.
        /// </summary>
        private readonly Action<T> _reset;

        public SimpleObjectPool(Func<T> factory, Action<T> reset = null, int initCount = 0)
        {
            _factory = factory;
            _reset = reset;
            for (var i = 0; i < initCount; i++) _cache.Push(_factory());
        }

        public T Allocate()
        {
            return _cache.Count > 0 ? _cache.Pop() : _factory();
        }
    }
}
