/*
 * Plays named clips on an Animation component fetched from m_AnimationObject. Missing clips are
 * reported as ended at once. Update polls the component and reports the end when the tracked clip
 * stops. Stop, during the intro or cycle clip, reports the cycle clip as ended.
 */
using UnityEngine;

/// <summary>
/// Unity animation cycling container class.
/// </summary>
public class UnityCycleAnimation : CycleAnimation
{
	protected Animation m_Animation = null;
	
	protected override void Awake()
	{
		base.Awake();
		if(m_Animation == null && m_AnimationObject != null)
		{
			m_Animation = m_AnimationObject.GetComponent<Animation>();
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		m_Animation = null;
	}
	
	protected virtual void Update()
	{
		// There is no pause check here, unlike UnityAnimation, so ends are reported even while
		// paused.
		if(m_Animation != null && !string.IsNullOrEmpty(m_CurrentAnimation))
		{
			if(!m_Animation.IsPlaying(m_CurrentAnimation))
			{
				OnAnimationEnded( m_CurrentAnimation );
			}
		}
	}
	
	public override void Stop()
	{
		if(m_Animation != null && !string.IsNullOrEmpty(m_CurrentAnimation))
		{
			// Tests the component's playing state rather than the tracked name, and leaves the
			// Animation running.
			if(m_Animation.IsPlaying(m_IntroClip) || m_Animation.IsPlaying(m_CycleClip))
			{
				OnAnimationEnded(m_CycleClip);
			}
		}
	}
	
	public override void Play(string animationName)
	{
		if(m_Animation != null && m_Animation.GetClip(animationName) != null)
		{
			m_CurrentAnimation = animationName;
			m_Animation.Play(animationName);
		}
		else
		{
			OnAnimationEnded(animationName);
		}
	}
	
	public override bool IsPlaying()
	{
		// Reflects the component itself, so it is true for any clip playing on it, including clips
		// not started through Play.
		return m_Animation != null ? m_Animation.isPlaying : false;
	}
	
	public override bool IsPlaying(string animationName)
	{
		return m_Animation != null ? m_Animation.IsPlaying(animationName) : false;
	}
}
