using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chef's voice-over window that BakingVOController drives: it slides in (Display), changes
/// to the speaking animation of each line (PlayAnimation), goes back to idle (StopAnimation) and
/// slides out (Hide). Each of these is a timed transition; transitions run one after the other and
/// each one's callback fires when it ends, whether or not the window has clips to play.
/// </summary>
public class VOAnimation : MonoBehaviour
{
    public Action m_OnDisplayingEnded;
    public Action m_OnHidingEnded;
    public Action m_OnTransitionEnded;

    /// <summary>
    /// Optional: plays the clips named below when it has them.
    /// </summary>
    public Animation m_Animation;

    public string m_DisplayAnimationName = "Display";
    public string m_HideAnimationName = "Hide";
    public string m_IdleAnimationName = "Idle";

    public float m_DisplayDuration = 0.5f;
    public float m_HideDuration = 0.5f;
    public float m_TransitionDuration = 0.2f;

    private enum eTransition
    {
        DISPLAY,
        HIDE,
        ANIMATION
    }

    private struct sTransition
    {
        public eTransition m_Type;
        public float m_Duration;

        public sTransition(eTransition type, float duration)
        {
            m_Type = type;
            m_Duration = duration;
        }
    }

    private readonly List<sTransition> m_Transitions = new List<sTransition>();
    private float m_TransitionTime = 0f;

    /// <summary>
    /// True while a display, hide or animation change is under way.
    /// </summary>
    public bool IsTransiting
    {
        get { return m_Transitions.Count > 0; }
    }

    public void Display()
    {
        PlayClip(m_DisplayAnimationName);
        AddTransition(eTransition.DISPLAY, m_DisplayDuration);
    }

    public void Hide(bool useTransition)
    {
        if (useTransition)
        {
            PlayClip(m_HideAnimationName);
            AddTransition(eTransition.HIDE, m_HideDuration);
        }
        else
        {
            if (m_Animation != null)
            {
                m_Animation.Stop();
            }
            AddTransition(eTransition.HIDE, 0f);
        }
    }

    /// <summary>
    /// Changes to the named speaking animation; m_OnTransitionEnded fires when the change is done.
    /// </summary>
    public void PlayAnimation(string animationName)
    {
        PlayClip(animationName);
        AddTransition(eTransition.ANIMATION, m_TransitionDuration);
    }

    /// <summary>
    /// Back to the idle animation; transitions under way still end and call back.
    /// </summary>
    public void StopAnimation()
    {
        if (m_Animation != null)
        {
            m_Animation.Stop();
        }
        PlayClip(m_IdleAnimationName);
    }

    protected virtual void Awake()
    {
        if (m_Animation == null)
        {
            m_Animation = GetComponent<Animation>();
        }
    }

    protected virtual void Update()
    {
        if (m_Transitions.Count == 0)
        {
            return;
        }

        m_TransitionTime += Time.deltaTime;
        while (m_Transitions.Count > 0 && m_TransitionTime >= m_Transitions[0].m_Duration)
        {
            m_TransitionTime -= m_Transitions[0].m_Duration;
            eTransition ended = m_Transitions[0].m_Type;
            m_Transitions.RemoveAt(0);
            OnTransitionEnded(ended);
        }
        if (m_Transitions.Count == 0)
        {
            m_TransitionTime = 0f;
        }
    }

    private void AddTransition(eTransition type, float duration)
    {
        if (m_Transitions.Count == 0)
        {
            m_TransitionTime = 0f;
        }
        m_Transitions.Add(new sTransition(type, Mathf.Max(0f, duration)));
    }

    private void OnTransitionEnded(eTransition type)
    {
        Action callback = null;
        switch (type)
        {
            case eTransition.DISPLAY:
                callback = m_OnDisplayingEnded;
                break;
            case eTransition.HIDE:
                callback = m_OnHidingEnded;
                break;
            case eTransition.ANIMATION:
                callback = m_OnTransitionEnded;
                break;
        }
        if (callback != null)
        {
            callback();
        }
    }

    private void PlayClip(string clipName)
    {
        if (m_Animation != null && !string.IsNullOrEmpty(clipName) && m_Animation.GetClip(clipName) != null)
        {
            m_Animation.Play(clipName);
        }
    }
}
