using UnityEngine;

/// <summary>
/// Base of the blenders (button or crank). The jug is mounted on m_BlenderAnchor and the lid on
/// m_CapAnchor by the blend step. While blending, the blend timer runs at the blending speed and
/// drives the jug's content; observers follow the state:
/// IDLE (base shown, ready for the jug) -> BLENDING -> BLENDING_ENOUGH (blend time reached) ->
/// SUCCESS when blending stops after enough time. Stopping too early gives STOPPED (blend again);
/// blending past the time-out gives FAILED, and the blender is ready again.
/// </summary>
public class BlenderBase : ApplianceTool
{
    public enum eState
    {
        IDLE = 0,
        BLENDING,
        BLENDING_ENOUGH,
        STOPPED,
        SUCCESS,
        FAILED
    }

    protected const float DEFAULT_BLEND_DURATION = 4.5f;
    protected const float DEFAULT_BLEND_TIME_OUT = 8f;
    /// <summary>
    /// Fraction of the gap to the target speed closed each frame.
    /// </summary>
    protected const float ACCERATING_LOW_PASS_FILTER_FACTOR = 0.1f;
    /// <summary>
    /// Below this speed the blades count as stopped.
    /// </summary>
    protected const float MIN_BLENDING_SPEED = 0.01f;

    #region Members

    public GameObject m_BlenderCap;
    public Transform m_CapAnchor;
    public Transform m_BlenderAnchor;

    /// <summary>
    /// Blend time (seconds at full speed) accumulated so far; the step view carries it across a
    /// change of blender.
    /// </summary>
    public float m_BlendTimer = 0f;

    [SerializeField]
    protected float m_BlendDuration = DEFAULT_BLEND_DURATION;
    [SerializeField]
    protected float m_BlendTimeOut = DEFAULT_BLEND_TIME_OUT;

    protected float m_BlendingSpeed = 0f;
    protected eState m_CurrentState = eState.IDLE;
    protected bool m_IsEnabled = false;

    #endregion

    #region Properties

    public eState CurrentState
    {
        get { return m_CurrentState; }
    }

    public float BlendDuration
    {
        get { return m_BlendDuration; }
    }

    public float BlendingSpeed
    {
        get { return m_BlendingSpeed; }
    }

    public bool IsEnabled
    {
        get { return m_IsEnabled; }
    }

    protected bool IsBlending
    {
        get { return m_CurrentState == eState.BLENDING || m_CurrentState == eState.BLENDING_ENOUGH; }
    }

    #endregion

    #region Unity

    protected override void Start()
    {
        base.Start();
        Reset();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_BlenderCap = null;
        m_CapAnchor = null;
        m_BlenderAnchor = null;
    }

    protected virtual void Update()
    {
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        if (IsBlending)
        {
            m_BlendTimer += Time.deltaTime * m_BlendingSpeed;
            UpdateContent();

            if (m_BlendTimer >= m_BlendTimeOut)
            {
                OnBlendTimedOut();
            }
            else if (m_CurrentState == eState.BLENDING && m_BlendTimer >= m_BlendDuration)
            {
                SetState(eState.BLENDING_ENOUGH);
            }
        }
        else if (m_CurrentState == eState.STOPPED && m_BlendingSpeed != 0f)
        {
            // The blades run down after blending stops.
            m_BlendingSpeed = m_BlendingSpeed > MIN_BLENDING_SPEED ? Mathf.Lerp(m_BlendingSpeed, 0f, ACCERATING_LOW_PASS_FILTER_FACTOR) : 0f;
            UpdateContent();
        }
    }

    #endregion

    #region ApplianceTool

    public override void EnableAppliance(bool enabled)
    {
        base.EnableAppliance(enabled);

        m_IsEnabled = enabled;

        if (!enabled && IsBlending)
        {
            SetState(eState.STOPPED);
        }
    }

    public override void Reset()
    {
        base.Reset();

        m_BlendTimer = 0f;
        m_BlendingSpeed = 0f;
        // Silent: the step view mounts the jug when it hears IDLE, which happens when the base is
        // displayed, not when it is reset.
        m_CurrentState = eState.IDLE;
    }

    /// <summary>
    /// The base is on screen: it is idle and waits for the jug.
    /// </summary>
    public override void OnItemDisplayed()
    {
        base.OnItemDisplayed();

        m_CurrentState = eState.IDLE;
        NotifyObservers(m_CurrentState);
    }

    #endregion

    #region Blending

    /// <summary>
    /// Starts (or goes on) blending; ignored while the blender is disabled or already done.
    /// </summary>
    protected virtual void OnBlend()
    {
        if (!m_IsEnabled || IsBlending || m_CurrentState == eState.SUCCESS)
        {
            return;
        }

        SetState(m_BlendTimer >= m_BlendDuration ? eState.BLENDING_ENOUGH : eState.BLENDING);
    }

    /// <summary>
    /// Stops blending: a success once the blend time was reached, otherwise just stopped.
    /// </summary>
    protected virtual void OnStopBlend()
    {
        if (m_CurrentState == eState.BLENDING_ENOUGH)
        {
            // The jug's end animation is played by the step once it moves on, so the content is
            // left as it is.
            m_BlendingSpeed = 0f;
            SetState(eState.SUCCESS);
            EnableAppliance(false);
        }
        else if (m_CurrentState == eState.BLENDING)
        {
            SetState(eState.STOPPED);
        }
    }

    /// <summary>
    /// Blended for too long: observers hear FAILED (the step view clears the blend timer) and the
    /// blender waits for a new blend.
    /// </summary>
    protected virtual void OnBlendTimedOut()
    {
        SetState(eState.FAILED);
        SetState(eState.STOPPED);
    }

    protected virtual void SetState(eState state)
    {
        if (m_CurrentState == state)
        {
            return;
        }

        m_CurrentState = state;
        NotifyObservers(m_CurrentState);
    }

    /// <summary>
    /// Drives the content of the jug mounted on the blender anchor, if any.
    /// </summary>
    protected virtual void UpdateContent()
    {
        if (m_BlenderAnchor == null)
        {
            return;
        }

        BlenderContentController contentController = m_BlenderAnchor.GetComponentInChildren<BlenderContentController>();

        if (contentController != null && m_BlendDuration > 0f)
        {
            contentController.UpdateBlendingAnimation(m_BlendingSpeed, m_BlendTimer, m_BlendDuration);
        }
    }

    #endregion
}
