/*
 * Plays named clips on a BudgeAnimatedSprite, taken from m_AnimationObject when none is assigned.
 * Each Play subscribes to the sprite's completion, and the handler unsubscribes before reporting
 * the clip name. Unknown clip names are reported as ended immediately. Stop, while the intro or
 * cycle clip is current, reports the cycle clip as ended instead of stopping the sprite.
 */
using UnityEngine;

/// <summary>
/// A cycling animation system for the Budge engine.
/// </summary>
public class BudgeCycleAnimation : CycleAnimation
{
	[SerializeField]
	protected BudgeAnimatedSprite m_Animation = null;
	
	protected override void Awake()
	{
		base.Awake();
		if(m_Animation == null && m_AnimationObject != null)
		{
			m_Animation = m_AnimationObject.GetComponent<BudgeAnimatedSprite>();
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		m_Animation.m_AnimationCompleteDelegate -= OnBudgeAnimationCompleted;
		m_Animation = null;
	}
	
	public override void Stop()
	{
		if(m_Animation != null)
		{
			if(!string.IsNullOrEmpty(m_CurrentAnimation))
			{
				// Even during the intro, the cycle clip is reported. The sprite keeps running, and
				// its subscription remains.
				if(m_CurrentAnimation == m_IntroClip || m_CurrentAnimation == m_CycleClip)
				{
					OnAnimationEnded(m_CycleClip);
				}
			}
			else
			{
				// With nothing current, the sprite is stopped directly and detached.
				m_Animation.Stop();
				m_Animation.m_AnimationCompleteDelegate -= OnBudgeAnimationCompleted;
			}
		}
	}
	
	public override void Play( string animation )
	{
		if(m_Animation != null && m_Animation.AnimationData.GetClipIdByName(animation) != -1)
		{
			m_Animation.m_AnimationCompleteDelegate += OnBudgeAnimationCompleted;
			m_CurrentAnimation = animation;
			m_Animation.Play( animation, false );
		}
		else
		{
			// A missing clip still produces an end notification, so listeners waiting on it
			// proceed.
			OnAnimationEnded( animation );
		}
	}
	
	public override bool IsPlaying()
	{
		// True from a successful Play until OnAnimationEnded clears the name.
		return !string.IsNullOrEmpty(m_CurrentAnimation);
	}
	
	public override bool IsPlaying ( string animationName )
	{
		return ( !string.IsNullOrEmpty(m_CurrentAnimation) && m_CurrentAnimation == animationName );
	}
	
	private void OnBudgeAnimationCompleted( BudgeAnimatedSprite animSprite, int clipId )
	{
		m_Animation.m_AnimationCompleteDelegate -= OnBudgeAnimationCompleted;
		OnAnimationEnded( animSprite.AnimationData.AnimationClips[clipId].ClipName );
	}
}
