// Stand-in for UnityEngine.Coroutine: a running IEnumerator of a MonoBehaviour, resumed once a frame through EngineLoop.Schedule as its yields allow.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        Func<bool> m_Wait;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Root = routine;
        }

        internal void Begin()
        {
            m_Stack.Push(m_Root);
            Advance();
            if (!m_Done)
                EngineLoop.Schedule(Step);
        }

        internal void Stop()
        {
            if (m_Done)
                return;
            m_Done = true;
            m_Stack.Clear();
            m_Owner.RemoveCoroutine(this);
        }

        bool Step()
        {
            if (m_Done)
                return true;
            if (m_Owner == null || !m_Owner.m_GameObject.IsLive)
            {
                Stop();
                return true;
            }
            if (m_Wait != null && !m_Wait())
                return false;
            m_Wait = null;
            Advance();
            return m_Done;
        }

        // Runs the routine (and the routines it yields) until the next wait, or to its end.
        void Advance()
        {
            while (!m_Done && m_Stack.Count > 0)
            {
                var top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (m_Done)
                    return;
                if (!moved)
                {
                    m_Stack.Pop();
                    continue;
                }
                int frame = EngineLoop.FrameCount;
                switch (top.Current)
                {
                    case WaitForSeconds seconds:
                        float end = Time.time + seconds.m_Seconds - 1e-4f;
                        m_Wait = () => EngineLoop.FrameCount > frame && Time.time >= end;
                        return;
                    case WaitForEndOfFrame _:
                        // Checked in the frame's scheduled phase, which comes after the behaviours' updates.
                        m_Wait = () => true;
                        return;
                    case Coroutine other:
                        if (other.m_Done)
                            continue;
                        m_Wait = () => other.m_Done;
                        return;
                    case AsyncOperation op:
                        if (op.isDone)
                            continue;
                        m_Wait = () => op.isDone;
                        return;
                    case IEnumerator nested:
                        m_Stack.Push(nested);
                        continue;
                    // Every other yield, null included, resumes on a later frame;
                    // WaitForFixedUpdate, which in Unity resumes after the next physics step, has
                    // no case of its own here and so also just waits a frame.
                    default:
                        m_Wait = () => EngineLoop.FrameCount > frame;
                        return;
                }
            }
            if (!m_Done)
                Stop();
        }
    }
}
