using UnityEngine;

/// <summary>
/// An animation that plays an intro clip once, then its cycle clip until stopped. The clips are
/// played by the subclasses (Budge sprite or Unity animation); the cycle clip loops by its own
/// settings, so its end is reported only when it is stopped or does not loop.
/// </summary>
public abstract class CycleAnimation : BaseAnimation
{
	/// <summary>The object that holds the animation (this object when not set).</summary>
	[SerializeField]
	protected GameObject m_AnimationObject = null;

	/// <summary>Played once before the cycle; may be empty.</summary>
	[SerializeField]
	protected string m_IntroClip = string.Empty;

	[SerializeField]
	protected string m_CycleClip = string.Empty;

	protected virtual void Awake()
	{
		if(m_AnimationObject == null)
		{
			m_AnimationObject = gameObject;
		}
	}

	/// <summary>
	/// Starts with the intro clip, or straight with the cycle clip when there is no intro.
	/// </summary>
	public override void Play()
	{
		Play(string.IsNullOrEmpty(m_IntroClip) ? m_CycleClip : m_IntroClip);
	}

	/// <summary>
	/// The end of the intro starts the cycle; any other end finishes the animation.
	/// </summary>
	protected override void OnAnimationEnded(string animationName)
	{
		if(!string.IsNullOrEmpty(m_IntroClip) && animationName == m_IntroClip && m_IntroClip != m_CycleClip)
		{
			Play(m_CycleClip);
			return;
		}
		base.OnAnimationEnded(animationName);
	}
}
