/*
 * Passes an animation event with no arguments on to the assigned callback, if one is set.
 */
using UnityEngine;

public class HKAnimatorAnimationEvents : MonoBehaviour 
{
	public HKAnimator.AnimationEventFired m_AnimationEventFired;
	void AnimationEventFired()
	{
		if(m_AnimationEventFired != null)
		{
			m_AnimationEventFired();
		}
	}
}
