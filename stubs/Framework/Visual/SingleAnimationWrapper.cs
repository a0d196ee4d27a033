// Stand-in for the studio framework's SingleAnimationWrapper: plays one Animation and calls back when it has ended, after an optional delay.
using UnityEngine;

public class SingleAnimationWrapper : MonoBehaviour
{
    [SerializeField]
    protected Animation m_Animation;

    [SerializeField]
    protected AudioClip m_SFX;

    protected AnimationEndCallback m_AnimationEndCallback;
    protected AnimationEventCallback m_AnimationEventCallback;
    protected object m_Parameter;
    protected bool m_AnimationPlayCalled;
    protected float m_CallBackDelay;
    protected Timer m_CallBackTimer;

    protected virtual void Awake()
    {
        if (m_Animation == null)
        {
            m_Animation = GetComponentInChildren<Animation>();
        }
    }

    protected virtual void Update()
    {
        if (m_AnimationPlayCalled && (m_Animation == null || !m_Animation.isPlaying))
        {
            m_AnimationPlayCalled = false;
            OnAnimationDone();
        }
        if (m_CallBackTimer != null)
        {
            m_CallBackTimer.Update();
        }
    }

    /// <summary>Plays the default clip; the end callback gets <paramref name="parameter"/>.</summary>
    public void Play(AnimationEndCallback animationEndCallback, AnimationEventCallback animationEventCallback, object parameter)
    {
        m_AnimationEndCallback = animationEndCallback;
        m_AnimationEventCallback = animationEventCallback;
        m_Parameter = parameter;
        m_AnimationPlayCalled = true;
        if (m_Animation != null)
        {
            m_Animation.Play();
        }
        if (m_SFX != null && !AudioManager.IsInstanceNull)
        {
            AudioManager.Instance.PlaySFX(m_SFX);
        }
    }

    /// <summary>The clip has ended: call back now, or after m_CallBackDelay seconds.</summary>
    protected virtual void OnAnimationDone()
    {
        if (m_CallBackDelay > 0f)
        {
            m_CallBackTimer = new Timer(m_CallBackDelay);
            m_CallBackTimer.m_OnDone = OnWaitDone;
            m_CallBackTimer.Start();
        }
        else
        {
            OnWaitDone();
        }
    }

    protected void OnWaitDone()
    {
        m_CallBackTimer = null;
        AnimationEndCallback callback = m_AnimationEndCallback;
        m_AnimationEndCallback = null;
        if (callback != null)
        {
            callback(m_Parameter);
        }
    }
}
