using UnityEngine;

/// <summary>
/// Crank turned with a finger around a centre (the manual blender's handle). Observers are told
/// when the crank starts turning one way or the other and when it stops; LastDeltaAngle gives how
/// far it turned during the last frame, counted positive in m_RotationDirection.
/// </summary>
public class CrankingBehaviour : Subject, ITouchable
{
    public enum eRotationDirection
    {
        CLOCKWISE = 0,
        COUNTER_CLOCKWISE,
    }

    public enum eStates
    {
        STOPPED = 0,
        MOVING_CLOCKWISE,
        MOVING_COUNTER_CLOCKWISE,
    }

    /// <summary>
    /// The finger must move at least this far (world units) before a new angle is measured.
    /// </summary>
    protected const float MOVING_DISTANCE_THRESHOLD = 2f;
    /// <summary>
    /// A crank held still this long (seconds) counts as stopped even while touched.
    /// </summary>
    protected const float STOP_DELAY = 0.25f;

    /// <summary>
    /// The direction that drives the appliance.
    /// </summary>
    public eRotationDirection m_RotationDirection = eRotationDirection.CLOCKWISE;
    /// <summary>
    /// Centre the crank turns around; the crank's own position when not set.
    /// </summary>
    public Transform m_CenterPositionAnchor;

    [SerializeField]
    protected float m_MovingDistanceThreshold = MOVING_DISTANCE_THRESHOLD;
    [SerializeField]
    protected float m_StopDelay = STOP_DELAY;
    [SerializeField]
    protected TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Medium;
    [SerializeField]
    protected bool m_SwallowTouches = true;

    protected TouchableComponent m_TouchableComponent;
    protected bool m_IsEnabled = true;
    protected bool m_IsTouched = false;
    protected eStates m_State = eStates.STOPPED;

    protected Vector3 m_LastWorldPosition = Vector3.zero;
    protected float m_LastAngle = 0f;
    protected float m_TimeSinceLastMove = 0f;

    /// <summary>
    /// Turn accumulated during the current frame; moved to m_LastDeltaAngle at the end of it.
    /// </summary>
    protected float m_PendingDeltaAngle = 0f;
    protected float m_LastDeltaAngle = 0f;

    public eStates State
    {
        get { return m_State; }
    }

    public bool IsEnabled
    {
        get { return m_IsEnabled; }
    }

    protected Vector3 CenterPosition
    {
        get { return m_CenterPositionAnchor != null ? m_CenterPositionAnchor.position : transform.position; }
    }

    #region Unity

    protected virtual void Start()
    {
        m_TouchableComponent = new TouchableComponent(this, true);
        m_TouchableComponent.RegisterTouchComponent(m_TouchPriority);
        m_TouchableComponent.getTouchHandler().m_swallowsTouches = m_SwallowTouches;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_TouchableComponent != null)
        {
            m_TouchableComponent.UnregisterTouchComponent();
            m_TouchableComponent = null;
        }

        m_CenterPositionAnchor = null;
    }

    protected virtual void Update()
    {
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        if (m_State != eStates.STOPPED)
        {
            m_TimeSinceLastMove += Time.deltaTime;

            if (m_TimeSinceLastMove >= m_StopDelay)
            {
                SetState(eStates.STOPPED);
            }
        }
    }

    protected virtual void LateUpdate()
    {
        m_LastDeltaAngle = m_PendingDeltaAngle;
        m_PendingDeltaAngle = 0f;
    }

    #endregion

    #region Public

    /// <summary>
    /// Degrees turned during the last frame; positive when turned in m_RotationDirection, negative
    /// when turned the other way, 0 when the crank did not move.
    /// </summary>
    public float LastDeltaAngle()
    {
        return m_LastDeltaAngle;
    }

    /// <summary>
    /// A disabled crank ignores touches; disabling it while it turns stops it.
    /// </summary>
    public void SetEnable(bool enable)
    {
        m_IsEnabled = enable;

        if (!enable)
        {
            m_IsTouched = false;
            m_PendingDeltaAngle = 0f;
            m_LastDeltaAngle = 0f;
            SetState(eStates.STOPPED);
        }
    }

    #endregion

    #region ITouchable

    public virtual bool OnTouchBegan(TouchEvent evt)
    {
        if (!m_IsEnabled)
        {
            return false;
        }

        m_IsTouched = true;
        m_LastWorldPosition = GetWorldPosition(evt.position);
        m_LastAngle = GetAngle(m_LastWorldPosition);
        return true;
    }

    public virtual void OnTouchMoved(TouchEvent evt)
    {
        if (!m_IsTouched || !m_IsEnabled)
        {
            return;
        }

        Vector3 currentWorldPosition = GetWorldPosition(evt.position);

        // Small moves are ignored so finger jitter does not turn the crank back and forth.
        if (Vector3.Distance(m_LastWorldPosition, currentWorldPosition) < m_MovingDistanceThreshold)
        {
            return;
        }

        float currentAngle = GetAngle(currentWorldPosition);
        // Shortest signed angle, so crossing ±180 counts as a small step.
        float deltaAngle = Mathf.DeltaAngle(m_LastAngle, currentAngle);

        m_LastAngle = currentAngle;
        m_LastWorldPosition = currentWorldPosition;

        if (deltaAngle == 0f)
        {
            return;
        }

        // Angles grow counter-clockwise, so a clockwise crank counts negative angle steps.
        m_PendingDeltaAngle += (m_RotationDirection == eRotationDirection.CLOCKWISE) ? -deltaAngle : deltaAngle;
        m_TimeSinceLastMove = 0f;

        SetState(deltaAngle < 0f ? eStates.MOVING_CLOCKWISE : eStates.MOVING_COUNTER_CLOCKWISE);
    }

    public virtual void OnTouchEnded(TouchEvent evt)
    {
        m_IsTouched = false;
        SetState(eStates.STOPPED);
    }

    #endregion

    #region Protected

    protected virtual void SetState(eStates state)
    {
        if (m_State == state)
        {
            return;
        }

        m_State = state;
        NotifyObservers(m_State);
    }

    protected Vector3 GetWorldPosition(Vector2 screenPosition)
    {
        Vector3 worldPosition = CameraManager.Instance.MainCamera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0f));
        worldPosition.z = 0f;
        return worldPosition;
    }

    protected float GetAngle(Vector3 worldPosition)
    {
        Vector3 direction = worldPosition - CenterPosition;
        return Mathf.Rad2Deg * Mathf.Atan2(direction.y, direction.x);
    }

    #endregion
}
