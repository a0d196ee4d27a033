/*
 * Runs a two-phase fade on a renderer's material alpha. Play makes the renderer visible at alpha 0
 * and starts the fade-in timer. Update counts the timer down and raises alpha toward 1. When the
 * timer runs out, OnFlashInCompleted starts the fade-out phase, and OnFlashOutCompleted later
 * returns the state to IDLE. Each optional callback given to Play is cleared before it is invoked.
 * Stop cancels everything and hides the renderer.
 */
using UnityEngine;

public class BakingFlash : MonoBehaviour
{
	public delegate void OnStateCompleted();
	
	public enum eState
	{
		IDLE,
		FLASH_IN,
		FLASH_OUT
	}
	
	protected OnStateCompleted m_OnFlashInCompleted = null;
	protected OnStateCompleted m_OnFlashOutCompleted = null;
	
	protected const float TIME_FLASH_IN = 0.5f;
	protected const float TIME_FLASH_OUT = 1f;
	
	public float m_TimeFlashIn = TIME_FLASH_IN;
	public float m_TimeFlashOut = TIME_FLASH_OUT;
	
	public Renderer m_FlashAsset;
	
	protected float m_Timer;
	protected eState m_CurrentState = eState.IDLE;
	
	protected virtual void OnDestroy()
	{
		m_FlashAsset = null;
		m_OnFlashInCompleted = null;
		m_OnFlashOutCompleted = null;
	}

	protected virtual void Update()
	{
		// A positive timer means a phase is running. Stop zeroes the timer, and fade-out
		// completion leaves it at or below zero, so an idle flash does no work.
		if(m_Timer > 0f)
		{
			m_Timer -= Time.deltaTime;
			
			// On the frame the timer crosses zero, the completion handler sets the exact end alpha
			// instead of the interpolated value.
			if(m_Timer <= 0f)
			{
				if(m_CurrentState == eState.FLASH_IN)
				{
					OnFlashInCompleted();
				}
				else if(m_CurrentState == eState.FLASH_OUT)
				{
					OnFlashOutCompleted();
				}
			}
			else if(m_CurrentState == eState.FLASH_IN)
			{
				// Alpha rises linearly, e.g. with m_TimeFlashIn 0.5 and 0.2 s left, 1 - 0.4 = 0.6.
				SetAlpha(1f - (m_Timer / m_TimeFlashIn));
			}
			else if(m_CurrentState == eState.FLASH_OUT)
			{
				// Alpha falls linearly, e.g. with m_TimeFlashOut 1 and 0.25 s left, alpha is 0.25.
				SetAlpha(m_Timer / m_TimeFlashOut);
			}
		}
	}
	
	public virtual void Play(OnStateCompleted onFlashInComplete = null, OnStateCompleted onFlashOutComplete = null)
	{
		// Calling Play mid-flash restarts the fade-in from alpha 0 and replaces both pending
		// callbacks.
		m_Timer = m_TimeFlashIn;
		m_CurrentState = eState.FLASH_IN;
		SetAlpha(0f);
		
		if(m_FlashAsset != null)
		{
			m_FlashAsset.enabled = true;
		}
		
		m_OnFlashInCompleted = onFlashInComplete;
		m_OnFlashOutCompleted = onFlashOutComplete;
	}
	
	public virtual void Stop()
	{
		m_Timer = 0f;
		m_CurrentState = eState.IDLE;
		
		if(m_FlashAsset != null)
		{
			m_FlashAsset.enabled = false;
		}
		
		m_OnFlashInCompleted = null;
		m_OnFlashOutCompleted = null;
	}
	
	protected virtual void SetAlpha(float alpha)
	{
		if(m_FlashAsset != null && m_FlashAsset.material != null && m_FlashAsset.material.HasProperty("_Color"))
		{
			// Keeps the material's RGB and changes only alpha. Materials without a _Color property
			// are left untouched.
			m_FlashAsset.material.color = new Color(m_FlashAsset.material.color.r, m_FlashAsset.material.color.g, m_FlashAsset.material.color.b, alpha);
		}
	}
	
	protected virtual void OnFlashInCompleted()
	{
		SetAlpha(1f);
		
		// State and timer switch before the callback runs, so a callback that calls Stop or Play
		// has the final say.
		m_CurrentState = eState.FLASH_OUT;
		m_Timer = m_TimeFlashOut;
		
		OnStateCompleted onFlashIn = m_OnFlashInCompleted;
		// Cleared before the call, so each Play delivers the fade-in callback at most once.
		m_OnFlashInCompleted = null;
		
		if(onFlashIn != null)
		{
			onFlashIn();
		}
	}
	
	protected virtual void OnFlashOutCompleted()
	{
		SetAlpha(0f);
		
		// The renderer stays enabled at alpha 0 after fading out; only Stop disables it.
		m_CurrentState = eState.IDLE;
		
		OnStateCompleted onFlashOut = m_OnFlashOutCompleted;
		// Cleared before the call for the same once-per-Play reason as the fade-in callback.
		m_OnFlashOutCompleted = null;
		
		if(onFlashOut != null)
		{
			onFlashOut();
		}
	}
}
