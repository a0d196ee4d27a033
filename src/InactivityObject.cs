/*
 * Plays a shake or pulse tween on its object as an idle prompt, timed by clock checks in
 * FixedUpdate. StartInactivityAnimation arms it and StopAnimation disarms it and stops the named
 * tween. Each finished tween calls OnAnimationCompleted, which forwards to the m_OnAnimationOver
 * delegate.
 */
using UnityEngine;

public class InactivityObject : MonoBehaviour
{
    private const float ANIMATION_DURATION = 0.8f;
    private const float SHAKE_AMOUNT = 5f;
    private const float PUNCH_AMOUNT = 0.5f;
    private const float FIRST_WAIT_DELAY = 5f;
    private const float INACTIVITY_DELAY = 3f;

    public enum InactivityAnimation
    {
        NONE,
        SHAKE_ANIMATION,
        PULSE_ANIMATION
    }
    public delegate void OnAnimCompleted();
    /// <summary>
    /// NONE disables prompts through the FixedUpdate check.
    /// </summary>
    public InactivityAnimation m_InactivityAnimation = InactivityAnimation.SHAKE_ANIMATION;
    public OnAnimCompleted m_OnAnimationOver;

    private const string INACTIVITY_ANIMATION_NAME = "Inactivity";
    private float m_NextInactivityPrompt;
    private bool m_IsPlaying;

    void FixedUpdate()
    {
        if (PauseManager.Instance.IsPaused) { return; }

        // The first prompt comes 5 s after arming, then every 3 s; e.g. armed at t=10, it plays
        // near 15, 18 and 21, each tween lasting 0.8 s.
        if (m_IsPlaying && gameObject.activeInHierarchy && m_InactivityAnimation != InactivityAnimation.NONE && Time.time > m_NextInactivityPrompt)
        {
            m_NextInactivityPrompt = Time.time + INACTIVITY_DELAY;
            PlayCurrentAnimation();
        }
    }

    void OnDestroy()
    {
        m_NextInactivityPrompt = 0f;
    }

    public void StartInactivityAnimation()
    {
        InitInactivityObject(m_InactivityAnimation);
    }

    public void StopAnimation()
    {
        m_IsPlaying = false;
        // Stopping also pushes the next prompt 5 s out.
        m_NextInactivityPrompt = Time.time + FIRST_WAIT_DELAY;
        if (gameObject != null)
        {
            iTween.StopByName(INACTIVITY_ANIMATION_NAME);
        }
    }

    public void PlayCurrentAnimation()
    {
        switch (m_InactivityAnimation)
        {
            case InactivityAnimation.NONE: break;
            case InactivityAnimation.SHAKE_ANIMATION:
                ShakeAnimation(ANIMATION_DURATION);
                break;
            case InactivityAnimation.PULSE_ANIMATION:
                PulseAnimation(ANIMATION_DURATION);
                break;
        }
    }

    public void OnAnimationCompleted()
    {
        if (m_OnAnimationOver != null)
        {
            m_OnAnimationOver();
        }
    }

    private void ShakeAnimation(float duration)
    {
        Vector3 amount = new Vector3(SHAKE_AMOUNT, SHAKE_AMOUNT, 0);
        // iTween calls the method named by oncomplete on this gameObject, which is how
        // OnAnimationCompleted gets invoked.
        iTween.ShakePosition(gameObject, iTween.Hash(
            "amount", amount,
            "name", INACTIVITY_ANIMATION_NAME,
            "time", duration,
            "easetype", iTween.EaseType.linear,
            "oncomplete", "OnAnimationCompleted"));
    }

    private void PulseAnimation(float duration)
    {
        Vector3 amount = new Vector3(PUNCH_AMOUNT, PUNCH_AMOUNT, 0);
        iTween.PunchScale(gameObject, iTween.Hash(
            "amount", amount,
            "name", INACTIVITY_ANIMATION_NAME,
            "time", duration,
             "easetype", iTween.EaseType.linear,
            "oncomplete", "OnAnimationCompleted"));
    }

    private void InitInactivityObject(InactivityAnimation animType)
    {
        // Arming waits FIRST_WAIT_DELAY before the first prompt.
        m_NextInactivityPrompt = Time.time + FIRST_WAIT_DELAY;
        m_InactivityAnimation = animType;
        m_IsPlaying = true;
    }
}
