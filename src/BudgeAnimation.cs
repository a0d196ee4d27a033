/*
 * Wraps a BudgeAnimatedSprite. Awake finds the sprite among the children if none is assigned and
 * subscribes to its completion delegate. Play starts either the first clip or a named clip. Each
 * completion is translated back to a clip name and reported through OnAnimationEnded.
 */
using UnityEngine;

/// <summary>
/// Animation container class using BudgeAnimatedSprite.
/// </summary>
public class BudgeAnimation : BaseAnimation
{
	[SerializeField]
	protected BudgeAnimatedSprite m_AnimationObject = null;
	
	protected virtual void Awake()
	{
		if(m_AnimationObject == null)
		{
			m_AnimationObject = GetComponentInChildren<BudgeAnimatedSprite>();
		}
		
		// A sprite must exist by this point; OnDestroy removes this subscription.
		m_AnimationObject.m_AnimationCompleteDelegate += OnBudgeAnimationEnded;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		m_AnimationObject.m_AnimationCompleteDelegate -= OnBudgeAnimationEnded;
		m_AnimationObject = null;
	}
	
	public override void Play()
	{
		if(m_AnimationObject != null)
		{
			if(m_AnimationObject.AnimationData.AnimationClips.Count > 0)
			{
				m_AnimationObject.Play(0, false);
				m_CurrentAnimation = m_AnimationObject.AnimationData.AnimationClips[0].ClipName;
			}
		}
	}
	
	public override void Play( string animationName )
	{
		// A clip id of -1 means the name is unknown. The call is then ignored, and
		// m_CurrentAnimation keeps its previous value.
		if(m_AnimationObject != null && m_AnimationObject.AnimationData.GetClipIdByName(animationName) != -1)
		{
			m_AnimationObject.Play(animationName, false);
			m_CurrentAnimation = animationName;
		}
	}
	
	public override void Stop()
	{
		if(m_AnimationObject != null)
		{
			// Stopping leaves m_CurrentAnimation set; only a completion clears it.
			m_AnimationObject.Stop();
		}
	}
	
	protected virtual void OnBudgeAnimationEnded( BudgeAnimatedSprite animSprite, int clipId )
	{
		// The clip id indexes AnimationClips to recover the name reported to listeners.
		OnAnimationEnded( animSprite.AnimationData.AnimationClips[clipId].ClipName );
	}
}
