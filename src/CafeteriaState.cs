using UnityEngine;

/// <summary>
/// Purpose: handle state entered in cafeteria.
/// </summary>

public class CafeteriaState : State
{
    /// <summary>
    /// Id used to switch the states
    /// </summary>
    [TypeSafeEnum(typeof(eCafeteriaStateId))]
    public string m_CafeteriaStateId;

    /// <summary>
    /// Ready to load resources & play animations if needed.
    /// </summary>
    protected bool m_InitCalled;

    /// <summary>
    /// Context used to share relevant info across states.
    /// </summary>
    protected CafeteriaContext m_CafeteriaContext;

    /// <summary>
    /// Map state id.
    /// </summary>
    protected virtual void Awake()
    {
        // Copies the inspector id into StateId so the state machine can find this state by its
        // eCafeteriaStateId string.
        StateId = m_CafeteriaStateId;
    }

    /// <summary>
    /// Typecast context.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        // The cast comes after base.Start, which supplies m_CurrentContext; it gives null if the
        // context is not a CafeteriaContext.
        m_CafeteriaContext = m_CurrentContext as CafeteriaContext;        
    }

    /// <summary>
    /// Reset current state every entry.
    /// </summary>
    public override void OnBegin()
    {
        // Init runs before base.OnBegin, so derived states have their resources loaded when the
        // base begin logic runs.
        Init();
        base.OnBegin();
    }

    /// <summary>
    /// Derived method to init states everytime a state begins.
    /// </summary>
    public virtual void Init(){}

    public override void OnEnd()
    {
        base.OnEnd();
        m_InitCalled = false;
        // Records where the machine is leaving from so the next state can read it, as the zoom
        // error log does.
        m_CafeteriaContext.FromStateId = m_CafeteriaStateId;
    }

    public override void  UpdateState()
    {
        base.UpdateState();
    }

    /// <summary>
    /// Can be used to kickstart an ending process
    /// </summary>
    /// <param name="param"></param>
    // The timers' m_OnDone takes a parameterless handler.
    public void StartEndPhase() { StartEndPhase(null); }

    public virtual void StartEndPhase(object param = null)
    {
        // Only marks the state as done; GetNextStateId then picks where the machine goes.
        IsDone = true;
    }

    /// <summary>
    /// Must override to return nextstateId.
    /// </summary>
    /// <returns></returns>
    public override string  GetNextStateId()
    {
        return null;
    }

    /// <summary>
    /// Let the state know that it needs a UI refresh
    /// </summary>
    public virtual void Refresh()
    {}
}
