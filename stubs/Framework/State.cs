// Stand-in for the studio framework's State: one state of a Context's state machine (OnBegin, UpdateState each frame, OnEnd; IsDone + GetNextStateId move the machine on).
using UnityEngine;

public class State : Observer
{
    // The context (state machine) this state belongs to: the nearest Context up the hierarchy, found in Start.
    protected Context m_CurrentContext;

    private string m_StateId;
    private bool m_IsDone;
    private bool m_HasStarted;

    // The id the context knows this state by (a TypeSafeEnum name).
    public string StateId
    {
        get { return m_StateId; }
        set { m_StateId = value; }
    }

    // Set by the state when it is over; the context then moves to GetNextStateId().
    public bool IsDone
    {
        get { return m_IsDone; }
        set { m_IsDone = value; }
    }

    internal bool HasStarted
    {
        get { return m_HasStarted; }
    }

    protected virtual void Start()
    {
        if (m_CurrentContext == null)
        {
            m_CurrentContext = GetComponentInParent<Context>();
        }
        m_HasStarted = true;
    }

    public virtual void OnBegin()
    {
        m_IsDone = false;
    }

    public virtual void OnEnd()
    {
    }

    public virtual void UpdateState()
    {
    }

    // The state to go to once this one is done (null: stay).
    public virtual string GetNextStateId()
    {
        return null;
    }
}
