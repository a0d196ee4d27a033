using UnityEngine;

public class ItemSelectedHover : MonoBehaviour 
{
	private const float HOVER_RANGE = 5f;
	/// <summary>
	/// The hover runs once. TimerDone increments the count to 1, which stops further repeats.
	/// </summary>
	private const int 	TOTAL_COUNT = 1;

	private int 		m_Count = 0;
	private Vector3 	m_InitialPosition = Vector3.zero;
	private Timer 		m_Timer = new Timer(2f);

	private void Awake()
	{
		// The rest height is read from the current local position.
		m_InitialPosition = transform.localPosition;
		m_Timer.m_OnUpdate += TimerUpdate;
		m_Timer.m_OnDone += TimerDone;
	}

	private void Start() 
	{
		BeginHover();
	}

	private void Update()
	{
		m_Timer.Update();
	}

	private void OnDestroy()
	{
		// Puts the object back at its rest height when destroyed.
		transform.localPosition = GetPositionFromRatio(0f);

		m_Timer.m_OnUpdate -= TimerUpdate;
		m_Timer.m_OnDone -= TimerDone;
	}

	public void BeginHover()
	{
		m_Timer.Start();
	}

	private void TimerUpdate()
	{
		transform.localPosition = GetPositionFromRatio(m_Timer.Ratio);
	}

	private void TimerDone()
	{
		if ((++m_Count) < TOTAL_COUNT)
		{
			BeginHover();
		}
		else
		{
			// Only removes this component. The GameObject stays.
			Destroy(this);
		}
	}

	private Vector3 GetPositionFromRatio(float ratio = 0f)
	{
		return new Vector3(
			transform.localPosition.x,                                        		// WE DON'T MODIFY HIS X POSITION
			(HOVER_RANGE * Mathf.Sin(Mathf.PI * 4f * ratio)) + m_InitialPosition.y,     // WE MOVE IN THE Y AXIS
			transform.localPosition.z);                                      		// WE DON'T MODIFY HIS Z POSITION
	}
}
