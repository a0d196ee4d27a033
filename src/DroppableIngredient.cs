/*
 * Runs a timed drop of an ingredient, shown as particle streams with a looping drop sound. Init
 * sets each particle system so its particles travel from this object's height down to the target's
 * height at the set velocity, and it also derives the drop time. StartDropping plays the
 * particles, starts the delayed sound and resets the timer. Update counts unpaused time until the
 * drop time is reached, and then OnDropCompleted stops everything and notifies observers. The
 * looping sound is keyed by a per-object tag built in Awake, which lets StopDropping and OnDestroy
 * find it. Init has to run before StartDropping, or the drop time stays zero.
 */
#pragma warning disable 0414
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Extensions;

public class DroppableIngredient : Subject
{
	#region Constants
	protected const string DROPPING_SFX_TAG = "DroppableIngredient";
	#endregion

	#region Members

	public List<ParticleSystem> m_ParticleSystems;
	[SerializeField]
	protected AudioClip m_DropSFX;
	[SerializeField]
	protected float m_DelaySFX;

	public float velocity = 300f;

	protected bool m_IsDropping;
	protected float m_DropTime;
	protected float m_Timer;

	protected string m_IngredientTagSFX = string.Empty;
	#endregion

	#region Initialization & Finalization

	protected virtual void Awake()
	{
		// The tag is the game object's name followed by the constant, so ingredients with
		// different names keep separate looping sounds, while two objects with the same name share
		// one.
		m_IngredientTagSFX = gameObject.name + DROPPING_SFX_TAG;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// The particle systems are stopped before the list is cleared and dropped.
		if(m_ParticleSystems != null && m_ParticleSystems.Count > 0)
		{
			foreach(ParticleSystem particle in m_ParticleSystems)
			{
				particle.Stop();
			}
			m_ParticleSystems.Clear();
			m_ParticleSystems = null;
		}

		// Cleanup Sound
		if (!AudioManager.IsInstanceNull)
		{
			// The sound is touched only while the audio manager instance exists, and it is stopped
			// before its tag is removed.
			if (AudioManager.Instance.IsLoopingSFXPlaying(m_IngredientTagSFX))
				AudioManager.Instance.StopLoopingSFX(m_IngredientTagSFX, false);

			AudioManager.Instance.RemoveLoopingSFX(m_IngredientTagSFX);
		}
	}

	#endregion
	#region Updates

	protected virtual void Update()
	{
		// Paused frames neither advance the timer nor complete the drop.
		if (PauseManager.Instance.IsPaused)
			return;

		if(m_IsDropping)
		{
			m_Timer += Time.deltaTime;

			if(m_Timer >= m_DropTime)
			{
				OnDropCompleted();
			}
		}
	}
	#endregion
	public virtual void Init(Vector3 target, float width)
	{
		float distanceY = Mathf.Abs(transform.position.y - target.y);
		for(int i = 0; i<m_ParticleSystems.Count; i++)
		{
			// Start delays stagger the streams evenly over one second: with 4 systems they are 0,
			// 0.25, 0.5 and 0.75.
			m_ParticleSystems[i].startDelay = (float)i/(float)m_ParticleSystems.Count;
			// Lifetime is distance over speed, so a target 150 units lower at velocity 300 gives
			// 0.5 s, and particles end at the target's height.
			m_ParticleSystems[i].startLifetime = distanceY/velocity;
			m_ParticleSystems[i].startSpeed = velocity;
		}
		// The list must hold at least one system, because index 0 is read here. The drop time is
		// the first system's lifetime plus its emission duration.
		m_DropTime = m_ParticleSystems[0].startLifetime + m_ParticleSystems[0].duration  ;

		SetParticleSystemWidth(width);
	}

	public virtual void StartDropping()
	{
		if(m_ParticleSystems != null && m_ParticleSystems.Count > 0)
		{
			foreach(ParticleSystem particle in m_ParticleSystems)
			{
				particle.Play();
			}
		}

		this.StartStoppableCoroutine(PlayDelayedSFX(), true);

		m_Timer = 0;
		m_IsDropping = true;
	}

	public virtual void StopDropping()
	{
		if(m_ParticleSystems != null && m_ParticleSystems.Count > 0)
		{
			foreach(ParticleSystem particle in m_ParticleSystems)
			{
				particle.Stop();
			}
		}

		// The loop is stopped only when a clip is set and the tagged sound is actually playing.
		if(m_DropSFX != null && AudioManager.Instance.IsLoopingSFXPlaying(m_IngredientTagSFX))
			AudioManager.Instance.StopLoopingSFX(m_IngredientTagSFX, true);
		
		m_IsDropping = false;
	}

	protected virtual void OnDropCompleted()
	{
		StopDropping();
		// Observers get a null payload as the completion signal.
		NotifyObservers(null);
	}

	protected virtual void SetParticleSystemWidth(float maxWidth)
	{
		if(m_ParticleSystems != null && m_ParticleSystems.Count > 0)
		{
			foreach(ParticleSystem particle in m_ParticleSystems)
			{
				// Every system gets the same x scale: maxWidth minus the first system's start
				// size, so width 5 with size 1 gives 4.
				particle.transform.localScale = new Vector3(maxWidth - m_ParticleSystems[0].startSize, 1, 1);
			}
		}
	}

	protected IEnumerator PlayDelayedSFX()
	{
		// With a zero or negative delay the sound starts in the same frame. The playing check
		// keeps a second StartDropping from layering the loop twice.
		if (m_DelaySFX > 0)
			yield return new WaitForSeconds(m_DelaySFX);

		if (m_DropSFX != null && !AudioManager.Instance.IsLoopingSFXPlaying(m_IngredientTagSFX))
			AudioManager.Instance.PlayLoopingSFX(m_IngredientTagSFX, m_DropSFX, 1f, false);
	}
}
