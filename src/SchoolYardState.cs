/*
 * Base for the school yard states. Awake copies the serialized id into StateId. Start casts the
 * shared context to SchoolYardContext for subclasses, and StartEndPhase marks the state done.
 * eSchoolYardStateId supplies the ids, with an implicit conversion from string.
 */
using UnityEngine;

public class SchoolYardState : State
{
    [TypeSafeEnum(typeof(eSchoolYardStateId))]
    public string m_SchoolYardStateId;
	
	protected SchoolYardContext m_SchoolYardContext;
	
	protected virtual void Awake()
	{
        StateId = m_SchoolYardStateId;
	}
	
	protected override void Start()
	{
		base.Start();
		// The as cast leaves m_SchoolYardContext null if the context is another type, and
		// subclasses use it without checking.
		m_SchoolYardContext = m_CurrentContext as SchoolYardContext;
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
		return base.GetNextStateId();
	}

	/// <summary>
	/// The optional object parameter lets this be used where a callback taking one argument is
	/// expected.
	/// </summary>
	protected virtual void StartEndPhase(object param = null)
	{
		IsDone = true;
	}
}

public class eSchoolYardStateId : TypeSafeEnum
{
    public static implicit operator eSchoolYardStateId(string value)
    {
        // The as cast yields null when the value ImplicitOperator returns is not an
        // eSchoolYardStateId.
        return TypeSafeEnum.ImplicitOperator(value) as eSchoolYardStateId;
    }

    public static readonly eSchoolYardStateId ENTER_STATE               = new eSchoolYardStateId();
    public static readonly eSchoolYardStateId INTRO_STATE               = new eSchoolYardStateId();
    public static readonly eSchoolYardStateId ENTERSCHOOL_STATE         = new eSchoolYardStateId();
    public static readonly eSchoolYardStateId LUNCHBOXOPENING_STATE     = new eSchoolYardStateId();
    public static readonly eSchoolYardStateId EATING_STATE              = new eSchoolYardStateId();
    public static readonly eSchoolYardStateId DAYNIGHTCYCLE_STATE       = new eSchoolYardStateId();
}
