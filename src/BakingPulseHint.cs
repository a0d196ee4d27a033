using UnityEngine;

/// <summary>
/// Hint that makes an object (a tray item, an ingredient to tap) pulse: its scale swings around
/// its rest scale until StopPulsing. The pulse can start after a delay.
/// </summary>
public class BakingPulseHint : MonoBehaviour
{
    protected const float PULSE_SIN_VELOCITY = 5f;
    protected const float PULSE_AMPLITUDE = 0.1f;
    protected const float DEFAULT_PULSE_DELAY = 1f;

    [SerializeField]
    protected float m_PulseVelocity = PULSE_SIN_VELOCITY;
    /// <summary>
    /// Fraction of the rest scale added or removed at the top of a pulse.
    /// </summary>
    [SerializeField]
    protected float m_PulseAmplitude = PULSE_AMPLITUDE;
    [SerializeField]
    protected float m_PulseDelay = DEFAULT_PULSE_DELAY;

    protected Vector3 m_InitialScale = Vector3.one;
    protected bool m_IsPulsing = false;
    protected float m_PulseTime = 0f;
    protected float m_DelayLeft = 0f;

    public bool IsPulsing
    {
        get { return m_IsPulsing; }
    }

    protected virtual void Awake()
    {
        m_InitialScale = transform.localScale;
    }

    protected virtual void Update()
    {
        if (!m_IsPulsing || PauseManager.Instance.IsPaused)
        {
            return;
        }

        if (m_DelayLeft > 0f)
        {
            m_DelayLeft -= Time.deltaTime;
            return;
        }

        m_PulseTime += Time.deltaTime;
        // The sine starts at 0, so the pulse begins at the rest scale.
        float scaleModifier = 1f + m_PulseAmplitude * Mathf.Sin(m_PulseTime * m_PulseVelocity);
        transform.localScale = m_InitialScale * scaleModifier;
    }

    protected virtual void OnDisable()
    {
        if (m_IsPulsing)
        {
            transform.localScale = m_InitialScale;
        }
    }

    public void StartPulsing()
    {
        StartPulsing(false, false);
    }

    /// <summary>
    /// A pulse already running is left as it is unless forcePulsing restarts it. With withDelay the
    /// object stays at rest for m_PulseDelay seconds first.
    /// </summary>
    public virtual void StartPulsing(bool forcePulsing, bool withDelay)
    {
        if (m_IsPulsing && !forcePulsing)
        {
            return;
        }

        transform.localScale = m_InitialScale;
        m_PulseTime = 0f;
        m_DelayLeft = withDelay ? m_PulseDelay : 0f;
        m_IsPulsing = true;
    }

    public virtual void StopPulsing()
    {
        if (m_IsPulsing)
        {
            transform.localScale = m_InitialScale;
        }

        m_IsPulsing = false;
        m_DelayLeft = 0f;
    }
}
