// Part of the stand-in for the Unity engine: a running coroutine.
using System.Collections;

namespace UnityEngine {

/// <summary>
/// Each MoveNext steps the routine once; Ready waits for a later frame and for what it yielded, and
/// ending, or throwing (logged), resumes its waiters at once.
/// </summary>
public sealed class Coroutine : YieldInstruction {
    internal MonoBehaviour m_Owner;
    internal readonly IEnumerator m_Routine;
    internal bool m_Done;
    internal object m_Waiting;
    internal int m_Frame;
    internal float m_Until;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
        m_Owner = owner;
        m_Routine = routine;
    }

    internal void Stop() {
        m_Done = true;
        EngineLoop.coroutines.Remove(this);
    }

    internal bool Ready {
        get {
            if (Time.frameCount <= m_Frame) return false;
            if (m_Waiting is Coroutine c) return c.m_Done;
            if (m_Waiting is WWW w) return w.isDone;
            if (m_Waiting is AsyncOperation op) return op.isDone;
            if (m_Waiting is WaitForSeconds) return Time.time >= m_Until;
            return true;
        }
    }

    internal void MoveNext() {
        bool more;
        try {
            more = m_Routine.MoveNext();
        } catch (System.Exception e) {
            Debug.LogException(e);
            more = false;
        }
        if (!more) {
            Stop();
            foreach (Coroutine c in EngineLoop.coroutines.ToArray())
                if (c.m_Waiting == this && !c.m_Done) c.MoveNext();
            return;
        }
        object y = m_Routine.Current;
        m_Frame = Time.frameCount;
        if (y is IEnumerator nested) y = EngineLoop.StartCoroutine(m_Owner, nested);
        if (y is WaitForSeconds ws) m_Until = Time.time + ws.m_Seconds;
        m_Waiting = y;
    }
}
}
