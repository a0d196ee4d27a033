/*
 * Wraps a Unity Animation component. Awake snapshots its AnimationStates. Update polls the
 * component, and when the tracked clip stops playing, it reports the end through OnAnimationEnded.
 * Polling is suspended while PauseManager reports a pause.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Container class for the Unity Animation component.
/// </summary>
public class UnityAnimation : BaseAnimation
{
	[SerializeField]
	protected Animation m_AnimationObject = null;
	
	protected List<AnimationState> m_ClipList =  null;
	
	protected virtual void Awake()
	{
		if(m_AnimationObject == null)
		{
			m_AnimationObject = GetComponentInChildren<Animation>();
		}
		
		// Enumerating the Animation yields its AnimationStates; the list keeps them in that order.
		m_ClipList = new List<AnimationState>( m_AnimationObject.Cast<AnimationState>() );
	}
	
	protected virtual void Update()
	{
		// During a pause, end detection waits, and the end is reported on the first unpaused
		// frame.
		if(PauseManager.Instance.IsPaused) return;
		
		if(m_AnimationObject != null && !string.IsNullOrEmpty(m_CurrentAnimation))
		{
			if(!m_AnimationObject.IsPlaying(m_CurrentAnimation))
			{
				OnAnimationEnded(m_CurrentAnimation);
			}
		}
	}
		
	protected override void OnDestroy()
	{
		base.OnDestroy();
		m_AnimationObject = null;
	}
	
	public override void Play()
	{
		if(m_AnimationObject != null && m_ClipList.Count > 0)
		{
			m_AnimationObject.Play();
			m_CurrentAnimation = m_ClipList[0].name;
		}
	}
	
	public override void Play( string animationName )
	{
		// Empty or unknown names are ignored, and the current name is left unchanged.
		if(m_AnimationObject != null && !string.IsNullOrEmpty(animationName) && m_AnimationObject.GetClip(animationName) != null)
		{
			m_AnimationObject.Play( animationName );
			m_CurrentAnimation = animationName;
		}
	}
	
	public override void Stop()
	{
		if(m_AnimationObject != null)
		{
			m_AnimationObject.Stop();
			// Clearing the name here keeps Update from reporting an end for a clip that was
			// stopped deliberately.
			m_CurrentAnimation = string.Empty;
		}
	}
}
