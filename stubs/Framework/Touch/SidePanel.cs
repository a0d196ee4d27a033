// Stand-in for the studio framework's SidePanel: a panel that slides in (Open) and out (Close) by an offset, with hooks around each move, and tells its observers when it is OPENED or CLOSED.
using UnityEngine;

public class SidePanel : SubjectObserver
{
    public enum eState
    {
        CLOSED,
        OPENING,
        OPENED,
        CLOSING
    }

    // Where the open panel sits, from its closed (starting) place, in local units.
    public Vector3 m_OpenOffset = new Vector3(-300f, 0f, 0f);

    // Seconds a slide takes (real time, so it runs while the game is paused).
    public float m_TransitionTime = 0.3f;

    public eState m_State = eState.CLOSED;

    private bool m_ObserversFound;
    private bool m_HasClosedPosition;
    private Vector3 m_ClosedPosition;
    private float m_Openness;

    protected override void Start()
    {
        base.Start();
        KeepClosedPosition();
    }

    public void Open()
    {
        if (m_State == eState.OPENED || m_State == eState.OPENING)
        {
            return;
        }
        KeepClosedPosition();
        OnPreOpen();
        m_State = eState.OPENING;
        Slide(0f);
    }

    public virtual void Close()
    {
        if (m_State == eState.CLOSED || m_State == eState.CLOSING)
        {
            return;
        }
        KeepClosedPosition();
        m_State = eState.CLOSING;
        Slide(0f);
    }

    // Puts the panel away at once.
    public void Hide()
    {
        KeepClosedPosition();
        OnPreHide();
        m_Openness = 0f;
        transform.localPosition = m_ClosedPosition;
        m_State = eState.CLOSED;
        Notify(eState.CLOSED);
    }

    protected virtual void OnPreOpen()
    {
    }

    protected virtual void OnPostClose()
    {
    }

    protected virtual void OnPreHide()
    {
    }

    protected virtual void Update()
    {
        if (m_State == eState.OPENING || m_State == eState.CLOSING)
        {
            Slide(Time.unscaledDeltaTime);
        }
    }

    private void Slide(float deltaTime)
    {
        float step = m_TransitionTime > 0f ? deltaTime / m_TransitionTime : 1f;
        m_Openness = Mathf.MoveTowards(m_Openness, m_State == eState.OPENING ? 1f : 0f, step);
        transform.localPosition = m_ClosedPosition + m_OpenOffset * m_Openness;
        if (m_State == eState.OPENING && m_Openness >= 1f)
        {
            m_State = eState.OPENED;
            Notify(eState.OPENED);
        }
        else if (m_State == eState.CLOSING && m_Openness <= 0f)
        {
            m_State = eState.CLOSED;
            OnPostClose();
            Notify(eState.CLOSED);
        }
    }

    // The observers are the scripts that registered and, found at the first notification, the
    // observer scripts on this object's ancestors (the popup or screen that holds the panel).
    private void Notify(eState state)
    {
        if (!m_ObserversFound)
        {
            m_ObserversFound = true;
            AncestorObservers.Register(this);
        }
        NotifyObservers(state);
    }

    private void KeepClosedPosition()
    {
        if (!m_HasClosedPosition)
        {
            m_HasClosedPosition = true;
            m_ClosedPosition = transform.localPosition;
        }
    }
}
