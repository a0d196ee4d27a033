using UnityEngine;

/// <summary>
/// Kitchen timer dial on the conventional oven. Init turns the dial to the bake duration (one
/// degree of the dial per second of baking, like the 15/30/45/60 marks of the timer hint), and
/// UpdateRatio turns it back towards zero as the bake progresses.
/// </summary>
public class BakingConventionnalTimerVisual : MonoBehaviour
{
    protected const float DEFAULT_DEGREES_PER_SECOND = 1f;

    /// <summary>
    /// The part of the dial that turns; this object when not set.
    /// </summary>
    [SerializeField]
    protected Transform m_Dial;
    [SerializeField]
    protected float m_DegreesPerSecond = DEFAULT_DEGREES_PER_SECOND;
    /// <summary>
    /// +1 turns the dial counter-clockwise when it is wound, -1 clockwise.
    /// </summary>
    [SerializeField]
    protected float m_WindDirection = -1f;

    protected float m_BakeDuration = 0f;
    protected float m_Ratio = 0f;

    public float BakeDuration
    {
        get { return m_BakeDuration; }
    }

    public float Ratio
    {
        get { return m_Ratio; }
    }

    protected Transform Dial
    {
        get { return m_Dial != null ? m_Dial : transform; }
    }

    protected virtual void OnDestroy()
    {
        m_Dial = null;
    }

    public virtual void Init(float bakeDuration)
    {
        m_BakeDuration = Mathf.Max(0f, bakeDuration);
        UpdateRatio(0f);
    }

    /// <summary>
    /// Ratio 0 shows the whole duration left, ratio 1 shows the dial back at zero.
    /// </summary>
    public virtual void UpdateRatio(float ratio)
    {
        m_Ratio = Mathf.Clamp01(ratio);

        float timeLeft = m_BakeDuration * (1f - m_Ratio);
        Vector3 angles = Dial.localEulerAngles;
        angles.z = m_WindDirection * timeLeft * m_DegreesPerSecond;
        Dial.localEulerAngles = angles;
    }
}
