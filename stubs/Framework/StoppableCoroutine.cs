// Stand-in for the studio framework's StoppableCoroutine: a coroutine run on a MonoBehaviour that its starter can stop (this.StartStoppableCoroutine(routine, true)).
using System.Collections;
using UnityEngine;

public class StoppableCoroutine
{
    private readonly MonoBehaviour m_Owner;
    private readonly IEnumerator m_Routine;
    private Coroutine m_Coroutine;
    private bool m_Stopped;

    internal StoppableCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        m_Owner = owner;
        m_Routine = routine;
    }

    internal void Begin()
    {
        m_Coroutine = m_Owner.StartCoroutine(Run());
    }

    public void Stop()
    {
        m_Stopped = true;
        if (m_Coroutine != null && m_Owner != null)
        {
            m_Owner.StopCoroutine(m_Coroutine);
        }
        m_Coroutine = null;
    }

    private IEnumerator Run()
    {
        while (!m_Stopped && m_Routine.MoveNext())
        {
            yield return m_Routine.Current;
        }
        m_Coroutine = null;
    }
}

// Global so that every caller (they import TelraTia.Extensions) finds it.
public static class StoppableCoroutineExtensions
{
    // startNow: every caller passes true, starting the routine at once.
    public static StoppableCoroutine StartStoppableCoroutine(this MonoBehaviour owner, IEnumerator routine, bool startNow)
    {
        StoppableCoroutine coroutine = new StoppableCoroutine(owner, routine);
        if (startNow)
        {
            coroutine.Begin();
        }
        return coroutine;
    }
}
