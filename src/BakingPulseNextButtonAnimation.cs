/*
 * Pulses the object's scale in a sine wave around its starting scale. A separate repeating
 * countdown calls PlayCustomVO once the voice-over controller has stayed free for a full
 * DEFAULT_VO_DELAY. Both stop advancing while PauseManager reports a pause. PlayCustomVO does
 * nothing here and is overridable by subclasses.
 */
using UnityEngine;

public class BakingPulseNextButtonAnimation : MonoBehaviour
{
	protected const float PULSE_SIN_VELOCITY = 5f;
	protected const float MIN_PULSE_SCALE = 0.8f;
	protected readonly Vector3 PULSE_SCALE = new Vector3(0.05f, 0.05f, 0.05f);
	protected const float DEFAULT_VO_DELAY = 10f;
	
	protected bool m_IsPulsing = false;
	protected Vector3 m_InitialScale = Vector3.one;
	protected float m_CurrentPulseVelocity = 0f;
	protected float m_CurrentTimeRemainingToPlayVO = 0f;
	
	protected virtual void Start()
	{
		// The starting scale is captured before pulsing starts, so StopPulsing can restore it
		// exactly.
		m_InitialScale = transform.localScale;
		m_CurrentTimeRemainingToPlayVO = DEFAULT_VO_DELAY;
		StartPulsing();
	}
	
	protected virtual void Update()
	{
		if(!PauseManager.Instance.IsPaused)
		{
			if(m_IsPulsing)
			{
				m_CurrentPulseVelocity += Time.deltaTime;
				float scaleModifier = Mathf.Sin(m_CurrentPulseVelocity * PULSE_SIN_VELOCITY);
				// Each axis swings ±0.05 around the initial scale. The sine period is 2π/5, about
				// 1.26 s.
				transform.localScale = m_InitialScale + (PULSE_SCALE * scaleModifier);
			}
			
			// A zero countdown means prompting is off, as set by PausePrompt; ResumePrompt rearms
			// it.
			if(m_CurrentTimeRemainingToPlayVO > 0f)
			{
				if(BakingVOController.Instance.CanPlayVO)
				{
					m_CurrentTimeRemainingToPlayVO -= Time.deltaTime;
					if(m_CurrentTimeRemainingToPlayVO <= 0f)
					{
						m_CurrentTimeRemainingToPlayVO = DEFAULT_VO_DELAY;
						PlayCustomVO();
					}
				}
				else
				{
					// While the controller is busy, the countdown restarts at 10 s, so the prompt
					// only fires after 10 uninterrupted seconds in which VO could play.
					m_CurrentTimeRemainingToPlayVO = DEFAULT_VO_DELAY;
				}
			}
		}
	}
	
	protected void OnDestroy()
	{
		StopPulsing();
		PausePrompt();
	}
	
	public virtual void StartPulsing()
	{
		m_CurrentPulseVelocity = 0f;
		m_IsPulsing = true;
	}
	
	public virtual void StopPulsing()
	{
		m_IsPulsing = false;
		transform.localScale = m_InitialScale;
	}
	
	public virtual void PausePrompt()
	{
		m_CurrentTimeRemainingToPlayVO = 0f;
	}
	
	public virtual void ResumePrompt()
	{
		m_CurrentTimeRemainingToPlayVO = DEFAULT_VO_DELAY;
	}
	
	protected virtual void PlayCustomVO()
	{
		
	}
}
