// Stand-in for Unity's UnityEngine (engine): Coroutine and the yield instructions (WaitForSeconds, WaitUntil, WaitWhile).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal int m_WaitFrame = -1;
        internal double m_ResumeTime = double.NegativeInfinity;
        internal Coroutine m_WaitFor;
        internal Func<bool> m_WaitDone;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_Stack.Push(routine);
        }

        internal void Finish()
        {
            m_Done = true;
            m_Stack.Clear();
        }

        internal void ClearWait()
        {
            m_WaitFrame = -1;
            m_ResumeTime = double.NegativeInfinity;
            m_WaitFor = null;
            m_WaitDone = null;
        }

        internal void WaitFrame() => m_WaitFrame = Time.frameCount;

        internal bool IsReady()
        {
            if (m_WaitFor != null) return m_WaitFor.m_Done;
            if (m_WaitDone != null)
            {
                try
                {
                    return m_WaitDone();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    return true;
                }
            }
            return Time.frameCount > m_WaitFrame && Time.s_Time + 1e-6 >= m_ResumeTime;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>Checked once per frame after Update; the coroutine goes on when keepWaiting is false.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }

        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }

        public override bool keepWaiting => m_Predicate();
    }
}
