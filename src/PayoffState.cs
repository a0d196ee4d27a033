/*
 * Base state for the payoff phase. On Awake it takes its state id from an inspector field, and on
 * Start it keeps the shared context cast to PayoffContext.
 */
using System.Security;

public class PayoffState : State
{
    [TypeSafeEnumAttribute(typeof(ePayoffStateId))]
    public string m_PayoffStateId;

    protected PayoffContext m_PayoffContext;

    protected virtual void Awake()
    {
        this.StateId = this.m_PayoffStateId;
    }

    protected override void Start()
    {
        base.Start();
        // The as cast leaves m_PayoffContext null when the current context is not a PayoffContext.
        this.m_PayoffContext = this.m_CurrentContext as PayoffContext;
    }

    public override void OnBegin()
    {
        base.OnBegin();
    }

    public override void OnEnd()
    {
        base.OnEnd();
    }

    public override void UpdateState()
    {
        base.UpdateState();
    }

    public override string GetNextStateId()
    {
        // Names no next state here; subclasses can override this to choose one.
        return null;
    }

    public virtual void StartEndPhase(object param = null)
    {
        // The param argument is not used; ending the phase only marks the state done.
        this.IsDone = true;
    }
}
