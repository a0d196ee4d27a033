/*
 * A button-driven slush source. Pressing its button asks the machine to pour from this container,
 * and while pouring, Update drains the mixture ratio. Release or fire stops both the machine and
 * the line. Awake passes the container's color to its line controller.
 */
using UnityEngine;

public class SlushContainer : SubjectObserver
{
	/// <summary>
	/// Ratio drained per second; at this rate a full container empties in 1 / 0.04 = 25 seconds.
	/// </summary>
	protected const float CONTAINER_EMPTY_SPEED = 0.04f;
	
	[SerializeField] protected UIButton m_Button;
	[SerializeField] protected Color m_Color;
	[SerializeField] protected SlushLineController m_LineController;
	[SerializeField] protected SlushMachineController m_SlushMachine;
	[SerializeField] protected DynamicLiquidMixture m_Mixture;
	[SerializeField] protected KeyCode m_EditorKeyCode;
	[SerializeField] protected float m_ContainerEmptySpeed = CONTAINER_EMPTY_SPEED;
	[SerializeField] protected HintAnimation m_Hint;
	
	protected bool m_IsActive = true;
	/// <summary>
	/// Fill fraction: 1 is full and 0 is empty.
	/// </summary>
	private float m_Ratio = 1f;
	private bool m_IsPouring;
	
// PROPERTIES ///////////////////////////////////////////////////////////////////

	public Color Color
	{
		get { return m_Color; }
	}
	public SlushLineController LineController
	{
		get { return m_LineController; }
	}
	public SlushMachineController SlushMachineController
	{
		set { m_SlushMachine = value; }
	}
	public bool IsActive
	{
		get { return m_IsActive; }
		set { m_IsActive = value; }
	}

// MONOBEHAVIOUR METHODS ////////////////////////////////////////////////////////

	protected virtual void Awake()
	{
		if(m_Button != null)
		{
			m_Button.RegisterObserver(this);
		}
		// The line controller is used without a null check, so it must be assigned.
		LineController.SlushColor = m_Color;
	}
	
	protected override void Start()
	{
		if(m_Mixture != null)
		{
			m_Mixture.SetMixtureRatio(m_Ratio);
		}
	}
	
	protected virtual void Update()
	{
		if(m_IsPouring)
		{
			// At 60 fps each frame removes about 0.04 / 60 ≈ 0.00067; the clamp keeps the ratio at
			// 0 while the button stays held.
			m_Ratio = Mathf.Clamp01(m_Ratio - (CONTAINER_EMPTY_SPEED * Time.deltaTime));
			m_Mixture.SetMixtureRatio(m_Ratio);
		}
	}

// OTHER METHODS ////////////////////////////////////////////////////////////////

	public virtual void StartHint()
	{
		if(m_Hint != null)
		{
			m_Hint.StartAnimation();
		}
	}
	
	public virtual void StopHint()
	{
		if(m_Hint != null)
		{
			m_Hint.StopAnimation();
		}
	}

	public virtual void ResetHint()
	{
		if(m_Hint != null)
		{
			m_Hint.Reset();
		}
	}

	[ContextMenu("Start Slush")]
	public virtual void StartSlush()
	{
		// Pouring and the line start only if the machine accepts this container.
		if(m_SlushMachine.StartSlush(this))
		{
			m_IsPouring = true;
			LineController.StartLine();
		}
	}

	[ContextMenu("Stop Slush")]
	public virtual void StopSlush()
	{
		// Stopping always notifies the machine and the line, even if no pour had started.
		m_IsPouring = false;
		
		m_SlushMachine.StopSlush(this);		
		LineController.StopLine();
	}

	public override void OnNotify(ISubject subject, System.Object args)
	{	
		base.OnNotify(subject, args);

		// While inactive, both presses and releases are ignored.
		if(m_IsActive)
		{
			if(m_Button.IsDown(subject, args))
			{
				StartSlush();
			}
			else if(m_Button.IsFired(subject, args) || m_Button.IsUp(subject, args))
			{
				StopSlush();
			}
		}
	}
}
