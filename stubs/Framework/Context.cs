// Stand-in for the studio framework's Context: a state machine over the State components below it, found by StateId.
using UnityEngine;

public class Context : MonoBehaviour
{
    private State m_CurrentState;
    // A state asked for before it has started (its Start sets up its context); entered once it has.
    private string m_PendingStateId;

    // Raised as a state begins, before its OnBegin (outside the game's API: for the host and tests).
    public event System.Action<State> StateBegun;

    public State CurrentState
    {
        get { return m_CurrentState; }
    }

    // Ends the current state and begins the one with this id (a TypeSafeEnum converts to its name).
    public void SetCurrentState(string stateId)
    {
        State next = FindState(stateId);
        if (next == null)
        {
            Debug.LogError("Context " + name + ": no state " + stateId);
            return;
        }
        if (!next.HasStarted)
        {
            m_PendingStateId = stateId;
            return;
        }
        m_PendingStateId = null;
        if (m_CurrentState != null)
        {
            m_CurrentState.OnEnd();
        }
        m_CurrentState = next;
        if (StateBegun != null)
        {
            StateBegun(next);
        }
        next.OnBegin();
    }

    // Subclasses that declare Update must call base.Update().
    protected virtual void Update()
    {
        if (m_PendingStateId != null)
        {
            SetCurrentState(m_PendingStateId);
        }
        if (m_CurrentState == null)
        {
            return;
        }
        m_CurrentState.UpdateState();
        if (m_CurrentState != null && m_CurrentState.IsDone)
        {
            string nextStateId = m_CurrentState.GetNextStateId();
            if (!string.IsNullOrEmpty(nextStateId))
            {
                SetCurrentState(nextStateId);
            }
            else
            {
                // A finished state with no successor is ended and the machine stops (the cafeteria's
                // empty state loads the recipe in OnEnd; the school yard's enter-school state leaves).
                State done = m_CurrentState;
                m_CurrentState = null;
                done.OnEnd();
            }
        }
    }

    private State FindState(string stateId)
    {
        if (string.IsNullOrEmpty(stateId))
        {
            return null;
        }
        foreach (State state in GetComponentsInChildren<State>(true))
        {
            if (state.StateId == stateId)
            {
                return state;
            }
        }
        return null;
    }
}
