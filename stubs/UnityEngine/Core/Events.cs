// Stand-in for Unity's UnityEngine.Events: UnityAction and UnityEvent (runtime listeners; a throwing listener is logged and the rest still run).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        private List<Delegate> m_Calls;

        private List<Delegate> Calls => m_Calls ??= new List<Delegate>();

        protected void Add(Delegate call)
        {
            if (call != null) Calls.Add(call);
        }

        protected void Remove(Delegate call)
        {
            // Only the last matching entry goes; Unity's RemoveListener removes every runtime
            // listener with the same target and method.
            int i = Calls.LastIndexOf(call);
            if (i >= 0) Calls.RemoveAt(i);
        }

        public void RemoveAllListeners() => Calls.Clear();

        protected void InvokeAll(Action<Delegate> invoke)
        {
            foreach (Delegate call in Calls.ToArray())
            {
                // Unity's Invoke catches nothing: the exception reaches the caller and the later
                // listeners are skipped.
                try
                {
                    invoke(call);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() => InvokeAll(d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) => InvokeAll(d => ((UnityAction<T0>)d)(arg0));
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(d => ((UnityAction<T0, T1>)d)(arg0, arg1));
    }
}
