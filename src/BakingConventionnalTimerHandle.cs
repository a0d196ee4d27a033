using UnityEngine;

/// <summary>
/// Handle of the conventional oven's timer in the close-up view. Init winds it to the bake
/// duration and shows the matching number of the dial (NumberHintAnimation); when the number has
/// finished its animation, observers get NUMBER_ANIMATION_OVER. End winds it back to zero.
/// </summary>
public class BakingConventionnalTimerHandle : Subject
{
    public enum events
    {
        NUMBER_ANIMATION_OVER
    }

    protected const float DEFAULT_DEGREES_PER_SECOND = 1f;
    protected const float DEFAULT_TURN_DURATION = 0.5f;

    [SerializeField]
    protected NumberHintAnimation m_NumberHintAnimation;
    /// <summary>
    /// The turning part of the handle; this object when not set.
    /// </summary>
    [SerializeField]
    protected Transform m_Handle;
    [SerializeField]
    protected float m_DegreesPerSecond = DEFAULT_DEGREES_PER_SECOND;
    [SerializeField]
    protected float m_WindDirection = -1f;
    [SerializeField]
    protected float m_TurnDuration = DEFAULT_TURN_DURATION;

    protected float m_BakeDuration = 0f;
    protected float m_StartAngle = 0f;
    protected float m_TargetAngle = 0f;
    protected float m_TurnTimer = 0f;
    protected bool m_IsTurning = false;
    protected bool m_ShowNumberWhenTurned = false;

    public float BakeDuration
    {
        get { return m_BakeDuration; }
    }

    protected Transform Handle
    {
        get { return m_Handle != null ? m_Handle : transform; }
    }

    protected virtual void Start()
    {
        if (m_NumberHintAnimation != null)
        {
            m_NumberHintAnimation.m_OnNumberAnimationOver += OnNumberAnimationOver;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_NumberHintAnimation != null)
        {
            m_NumberHintAnimation.m_OnNumberAnimationOver -= OnNumberAnimationOver;
            m_NumberHintAnimation = null;
        }

        m_Handle = null;
    }

    protected virtual void Update()
    {
        if (!m_IsTurning || PauseManager.Instance.IsPaused)
        {
            return;
        }

        m_TurnTimer += Time.deltaTime;
        float ratio = m_TurnDuration > 0f ? Mathf.Clamp01(m_TurnTimer / m_TurnDuration) : 1f;
        SetAngle(Mathf.Lerp(m_StartAngle, m_TargetAngle, ratio));

        if (ratio >= 1f)
        {
            m_IsTurning = false;
            OnTurnCompleted();
        }
    }

    /// <summary>
    /// Winds the handle to the duration, then shows the duration's number on the dial.
    /// </summary>
    public virtual void Init(float bakeDuration)
    {
        m_BakeDuration = Mathf.Max(0f, bakeDuration);
        m_ShowNumberWhenTurned = true;
        TurnTo(m_WindDirection * m_BakeDuration * m_DegreesPerSecond);
    }

    public virtual void End()
    {
        m_ShowNumberWhenTurned = false;
        TurnTo(0f);
    }

    protected virtual void TurnTo(float angle)
    {
        m_StartAngle = Handle.localEulerAngles.z;
        // Euler angles come back in 0..360; the start is brought to the side of the target so the
        // handle turns the short way.
        m_StartAngle = angle + Mathf.DeltaAngle(angle, m_StartAngle);
        m_TargetAngle = angle;
        m_TurnTimer = 0f;
        m_IsTurning = true;
    }

    protected virtual void OnTurnCompleted()
    {
        if (!m_ShowNumberWhenTurned)
        {
            return;
        }

        m_ShowNumberWhenTurned = false;

        if (m_NumberHintAnimation != null)
        {
            // The dial numbers are the durations themselves (15, 30, 45, 60).
            m_NumberHintAnimation.ShowAnimation(m_BakeDuration);
        }
        else
        {
            OnNumberAnimationOver();
        }
    }

    protected virtual void OnNumberAnimationOver()
    {
        NotifyObservers(events.NUMBER_ANIMATION_OVER);
    }

    protected void SetAngle(float angle)
    {
        Vector3 angles = Handle.localEulerAngles;
        angles.z = angle;
        Handle.localEulerAngles = angles;
    }
}
