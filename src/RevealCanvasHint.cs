/*
 * Shows a pulsing hint on this object's renderer by fading the material alpha in and out on a
 * repeating cycle. StartHint enables the renderer and starts the fade-in timer. When fade-in
 * finishes, fade-out starts; when fade-out finishes, the wait timer starts; when the wait
 * finishes, fade-in starts again. The loop runs until StopHint halts all three timers, sets alpha
 * to 0 and hides the renderer. Update advances the timers only while the game is not paused.
 */
using System;
using UnityEngine;

public class RevealCanvasHint : MonoBehaviour
{
    protected const float DEFAULT_FADE_IN_TIME = 1f;

    protected const float DEFAULT_FADE_OUT_TIME = 1f;

    protected const float DEFAULT_HINT_WAITING_TIME = 0f;

    [SerializeField]
    protected float m_HintWaitingTime = 0f;

    [SerializeField]
    protected float m_FadeInDuration = 1f;

    [SerializeField]
    protected float m_FadeOutDuration = 1f;

    [SerializeField]
    protected float m_StartAlpha = 0f;

    [SerializeField]
    protected float m_EndAlpha = 1f;

    /// <summary>
    /// Drives the alpha from m_StartAlpha toward m_EndAlpha; created once in InitializeTimers.
    /// </summary>
    protected Timer m_HintFadeInTimer;

    protected Timer m_HintFadeOutTimer;

    /// <summary>
    /// Pause between the end of a fade-out and the next fade-in, lasting m_HintWaitingTime seconds.
    /// </summary>
    protected Timer m_MaskHintWait;

    protected bool m_IsActive = false;

    /// <summary>
    /// Guards InitializeTimers so timers and callbacks are created and hooked up only once per
    /// component.
    /// </summary>
    protected bool m_AreTimersInitialized = false;

    [SerializeField]
    protected bool m_IsMainTextureDynamic = false;

    [SerializeField]
    protected string m_DynamicTextureName = "_MainTex";

    public bool IsActive
    {
        get
        {
            return m_IsActive;
        }
        // Setting true while already active leaves the running hint untouched.
        set
        {
            // Turning the hint off always runs StopHint, even if it is already inactive, so the
            // renderer is hidden again.
            if (value && value != m_IsActive)
            {
                StartHint();
            }
            else if (!value)
            {
                StopHint();
            }
            m_IsActive = value;
        }
    }

    protected virtual void Awake()
    {
        // Timers must exist before StopHint so that it has something to stop; the object then
        // starts hidden with alpha 0.
        InitializeTimers();
        StopHint();
    }

    protected virtual void Update()
    {
        // While paused no timer advances, so the fade freezes at its current alpha.
        if (!PauseManager.Instance.IsPaused)
        {
            if (m_AreTimersInitialized)
            {
                if (m_MaskHintWait != null)
                {
                    m_MaskHintWait.Update();
                }
                if (m_HintFadeInTimer != null)
                {
                    m_HintFadeInTimer.Update();
                }
                if (m_HintFadeOutTimer != null)
                {
                    m_HintFadeOutTimer.Update();
                }
            }
        }
    }

    public virtual void StartHint()
    {
        m_IsActive = true;
        // Does nothing after the first call, so durations changed in the inspector later are not
        // picked up.
        InitializeTimers();
        if (base.renderer != null)
        {
            base.renderer.enabled = true;
        }
        if (m_HintFadeInTimer != null)
        {
            m_HintFadeInTimer.Start();
        }
    }

    public virtual void StopHint()
    {
        if (m_HintFadeInTimer != null)
        {
            m_HintFadeInTimer.Stop();
        }
        if (m_HintFadeOutTimer != null)
        {
            m_HintFadeOutTimer.Stop();
        }
        if (m_MaskHintWait != null)
        {
            m_MaskHintWait.Stop();
        }
        m_IsActive = false;
        // Alpha goes to 0 here, not to m_StartAlpha, so a non-zero start alpha is only reached
        // once the next fade begins.
        UpdateMaskAlpha(0f);
        if (base.renderer != null)
        {
            base.renderer.enabled = false;
        }
    }

    public virtual void SetTexture(Texture mainTexture, Vector2 tiling)
    {
        // Needs a renderer, a material and a material property with the configured name; otherwise
        // nothing changes.
        if (m_IsMainTextureDynamic && base.renderer != null && base.renderer.material != null && base.renderer.material.HasProperty(m_DynamicTextureName))
        {
            base.renderer.material.SetTexture(m_DynamicTextureName, mainTexture);
            // The tiling vector becomes the texture scale of that same property.
            base.renderer.material.SetTextureScale(m_DynamicTextureName, tiling);
        }
    }

    protected virtual void InitializeTimers()
    {
        // Each Timer is built with its duration, and each one's done callback starts the next
        // stage of the cycle; only the two fade timers report progress through the update
        // callbacks.
        if (!m_AreTimersInitialized)
        {
            m_HintFadeInTimer = new Timer(m_FadeInDuration);
            m_HintFadeOutTimer = new Timer(m_FadeOutDuration);
            m_MaskHintWait = new Timer(m_HintWaitingTime);
            m_MaskHintWait.m_OnDone = (Timer.OnDone)Delegate.Combine(m_MaskHintWait.m_OnDone, new Timer.OnDone(WaitingDone));
            m_HintFadeInTimer.m_OnDone = (Timer.OnDone)Delegate.Combine(m_HintFadeInTimer.m_OnDone, new Timer.OnDone(FadeInDone));
            m_HintFadeOutTimer.m_OnDone = (Timer.OnDone)Delegate.Combine(m_HintFadeOutTimer.m_OnDone, new Timer.OnDone(FadeOutDone));
            m_HintFadeInTimer.m_OnUpdate = (Timer.OnUpdate)Delegate.Combine(m_HintFadeInTimer.m_OnUpdate, new Timer.OnUpdate(FadeInHint));
            m_HintFadeOutTimer.m_OnUpdate = (Timer.OnUpdate)Delegate.Combine(m_HintFadeOutTimer.m_OnUpdate, new Timer.OnUpdate(FadeOutHint));
            m_AreTimersInitialized = true;
        }
    }

    protected virtual void UpdateMaskAlpha(float alphaValue)
    {
        if (base.renderer != null && base.renderer.material != null)
        {
            // Only alpha is replaced; the material's red, green and blue stay as they were.
            base.renderer.material.color = new Color(base.renderer.material.color.r, base.renderer.material.color.g, base.renderer.material.color.b, alphaValue);
        }
    }

    protected virtual void FadeInHint()
    {
        // Progress is 1 minus the fraction of time left. With a 1 second fade and 0.25 s left,
        // progress is 0.75 and alpha goes from 0 to 1 gives 0.75.
        float alphaValue = Mathf.Lerp(m_StartAlpha, m_EndAlpha, 1f - m_HintFadeInTimer.TimeLeft / m_FadeInDuration);
        UpdateMaskAlpha(alphaValue);
    }

    protected virtual void FadeOutHint()
    {
        // Same progress formula as the fade-in, but interpolating from m_EndAlpha back to
        // m_StartAlpha.
        float alphaValue = Mathf.Lerp(m_EndAlpha, m_StartAlpha, 1f - m_HintFadeOutTimer.TimeLeft / m_FadeOutDuration);
        UpdateMaskAlpha(alphaValue);
    }

    protected virtual void WaitingDone()
    {
        // The wait timer is stopped before fade-in restarts, so only one stage of the cycle is
        // running at a time.
        m_MaskHintWait.Stop();
        m_HintFadeInTimer.Start();
    }

    protected virtual void FadeInDone()
    {
        m_HintFadeOutTimer.Start();
    }

    protected virtual void FadeOutDone()
    {
        // Restarting the wait here closes the loop; only StopHint ends it.
        m_MaskHintWait.Start();
    }
}
