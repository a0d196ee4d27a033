/*
 * Wraps a single Animation so named clips can be frozen on their first frame, played with end and
 * event callbacks, or given a timed event. Show plays a clip at speed 0 and time 0. Play restores
 * speed 1, stores the callbacks, parameter and delay, and plays the SFX. OnAnimationDone waits the
 * stored delay on a pause-aware timer before calling OnWaitDone.
 */
using UnityEngine;

public class HKAnimator : SingleAnimationWrapper
{
	public delegate void AnimationEventFired();

	[SerializeField]
	private HKAnimatorAnimationEvents m_HKAnimatorEvents;

	/// <summary>
	/// The empty override means the base Awake setup does not run for this class.
	/// </summary>
	protected override void Awake()
	{
	}

	public void Show(string animationName)
	{
		m_Animation.Play(animationName);
		m_Animation[animationName].speed = 0f;
		m_Animation[animationName].time = 0f;
	}

	public void Play(string animationName, AnimationEndCallback animationEndCallback = null, AnimationEventCallback animationEventCallback = null, object parameter = null, float callbackDelay = 0f, WrapMode wrapMode = WrapMode.Once)
	{
		// Empty or unknown names are ignored, and the earlier callbacks stay in place.
		if (!string.IsNullOrEmpty(animationName) && m_Animation[animationName] != null)
		{
			m_AnimationPlayCalled = true;
			m_AnimationEndCallback = animationEndCallback;
			m_AnimationEventCallback = animationEventCallback;
			m_Parameter = parameter;
			m_CallBackDelay = callbackDelay;
			m_Animation.wrapMode = wrapMode;
			m_Animation[animationName].speed = 1f;
			m_Animation.Play(animationName);
			if (!AudioManager.IsInstanceNull)
			{
				AudioManager.Instance.PlaySFX(m_SFX);
			}
		}
	}

	public void CurrentAnimationEvent(string animationName, float animationEventFireTime, AnimationEventFired AnimationEventFiredDelegate)
	{
		if (null == m_HKAnimatorEvents)
		{
			m_HKAnimatorEvents = m_Animation.gameObject.AddComponent<HKAnimatorAnimationEvents>();
		}
		AnimationClip clip = m_Animation.GetClip(animationName);
		AnimationEvent animationEvent = new AnimationEvent();
		animationEvent.functionName = "AnimationEventFired";
		// Clamps the event time to the clip length, so 3 s on a 2 s clip fires at 2 s.
		animationEvent.time = ((animationEventFireTime <= clip.length) ? animationEventFireTime : clip.length);
		clip.AddEvent(animationEvent);
		// Each call overwrites the delegate set by the previous call.
		m_HKAnimatorEvents.m_AnimationEventFired = AnimationEventFiredDelegate;
	}

	public float GetAnimationLength(string animationName = "")
	{
		float result = 0f;
		if (!string.IsNullOrEmpty(animationName) && m_Animation[animationName] != null)
		{
			result = m_Animation[animationName].length;
		}
		else
		{
			Debug.Log("Animation " + animationName + "does not exist.");
		}
		return result;
	}

	protected override void OnAnimationDone()
	{
		m_CallBackTimer = new Timer(m_CallBackDelay);
		m_CallBackTimer.IsHandlingPauseManager = true;
		m_CallBackTimer.m_OnDone = OnWaitDone;
		m_CallBackTimer.Start();
	}
}
