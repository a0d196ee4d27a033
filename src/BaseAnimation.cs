/*
 * Base for animation wrappers. The default Play and Stop do nothing and IsPlaying returns false.
 * Subclasses report completion through OnAnimationEnded.
 */
using UnityEngine;

/// <summary>
/// Container class for all other animation types.
/// </summary>
public abstract class BaseAnimation : Subject
{
	public delegate void AnimationEnded(string animationName);
	public AnimationEnded m_OnAnimationEnd = null;
	
	protected string m_CurrentAnimation = string.Empty;

	public virtual void Play()
	{
		
	}
	
	public virtual void Play( string animationName )
	{
		
	}
	
	public virtual void Stop()
	{
		
	}
	
	public virtual bool IsPlaying()
	{
		return false;
	}
	
	public virtual bool IsPlaying( string animationName )
	{
		return false;
	}
	
	protected virtual void OnAnimationEnded( string animationName )
	{
		// The name is cleared before the callback, so a handler that calls Play again keeps the
		// newly set name.
		m_CurrentAnimation = string.Empty;
		
		if(m_OnAnimationEnd != null) m_OnAnimationEnd(animationName);
	}
}
