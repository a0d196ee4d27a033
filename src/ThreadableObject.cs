using UnityEngine;

/// <summary>
/// A piece that can be threaded on a lace (a piece of fruit on a kebab skewer). It is made from
/// the tray item dragged onto the skewer; once threaded it can be dragged again, either to another
/// place on a lace or off the skewer, which removes it.
/// </summary>
public class ThreadableObject : Subject, ITouchable
{
    /// <summary>
    /// Depth offset applied while the piece is dragged, so it draws over the skewer.
    /// </summary>
    protected const float DRAG_DEPTH_OFFSET = -20f;
    /// <summary>
    /// Tilt (degrees) given to the piece per world unit of horizontal drag speed.
    /// </summary>
    protected const float DRAG_TILT_FACTOR = 0.05f;
    protected const float MAX_DRAG_TILT = 20f;

    [SerializeField]
    protected string m_ItemId = string.Empty;
    [SerializeField]
    protected TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.High;
    [SerializeField]
    protected bool m_SwallowTouches = true;

    protected TouchableComponent m_TouchableComponent;
    protected ThreadingController m_ThreadingController;
    protected ThreadingLace m_Lace;

    protected bool m_IsDragged = false;
    protected Vector3 m_DraggingOffset = Vector3.zero;
    protected Vector3 m_LastTouchWorldPosition = Vector3.zero;

    #region Properties

    /// <summary>
    /// Id of the tray item the piece was made from.
    /// </summary>
    public string ItemId
    {
        get { return m_ItemId; }
        set { m_ItemId = value; }
    }

    /// <summary>
    /// The lace the piece is threaded on, null while it is not threaded.
    /// </summary>
    public ThreadingLace Lace
    {
        get { return m_Lace; }
        set { m_Lace = value; }
    }

    /// <summary>
    /// The controller that made the piece and takes it back when it is dropped.
    /// </summary>
    public ThreadingController ThreadingController
    {
        get { return m_ThreadingController; }
        set { m_ThreadingController = value; }
    }

    public bool IsDragged
    {
        get { return m_IsDragged; }
    }

    #endregion

    #region Unity

    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
        // Only pieces made for the skewer are touchable; the tray's display copy is not.
        if (m_ThreadingController != null)
        {
            EnableTouchableComponent();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        DisableTouchableComponent();

        if (m_Lace != null)
        {
            m_Lace.ThreadableObjects.Remove(this);
            m_Lace = null;
        }

        m_ThreadingController = null;
    }

    #endregion

    #region Public

    /// <summary>
    /// Copies this piece's data onto a copy of it, making the copy when none is given.
    /// </summary>
    public virtual void Clone(ref ThreadableObject newThreadableObject)
    {
        if (newThreadableObject == null)
        {
            newThreadableObject = Object.Instantiate(this) as ThreadableObject;
        }

        if (newThreadableObject == null)
        {
            return;
        }

        newThreadableObject.ItemId = m_ItemId;
        newThreadableObject.transform.localScale = transform.localScale;
        newThreadableObject.transform.rotation = transform.rotation;
    }

    /// <summary>
    /// Turns the piece across its lace; the tangent is the lace's direction at the piece.
    /// </summary>
    public virtual void SetPerpendicularToTangent(Vector3 tangent)
    {
        if (tangent == Vector3.zero)
        {
            return;
        }

        float angle = Mathf.Rad2Deg * Mathf.Atan2(tangent.y, tangent.x);
        // The piece's up axis follows the lace, so its width lies across it.
        transform.eulerAngles = new Vector3(0f, 0f, angle - 90f);
    }

    public void EnableTouchableComponent()
    {
        if (m_TouchableComponent == null)
        {
            m_TouchableComponent = new TouchableComponent(this, true);
            m_TouchableComponent.RegisterTouchComponent(m_TouchPriority);
            m_TouchableComponent.getTouchHandler().m_swallowsTouches = m_SwallowTouches;
        }
    }

    /// <summary>
    /// The piece can no longer be touched (the threading step is over).
    /// </summary>
    public void DisableTouchableComponent()
    {
        if (m_TouchableComponent != null)
        {
            m_TouchableComponent.UnregisterTouchComponent();
            m_TouchableComponent = null;
        }

        m_IsDragged = false;
    }

    #endregion

    #region ITouchable

    public virtual bool OnTouchBegan(TouchEvent evt)
    {
        if (m_ThreadingController == null)
        {
            return false;
        }

        Vector3 touchWorldPosition = GetWorldPosition(evt.position);
        m_DraggingOffset = transform.position - new Vector3(touchWorldPosition.x, touchWorldPosition.y, transform.position.z);
        m_LastTouchWorldPosition = touchWorldPosition;
        m_IsDragged = true;

        m_ThreadingController.OnThreadableObjectPicked(this);

        transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + DRAG_DEPTH_OFFSET);
        return true;
    }

    public virtual void OnTouchMoved(TouchEvent evt)
    {
        if (!m_IsDragged)
        {
            return;
        }

        Vector3 touchWorldPosition = GetWorldPosition(evt.position);
        transform.position = new Vector3(touchWorldPosition.x, touchWorldPosition.y, transform.position.z) + m_DraggingOffset;
        SetRotation(evt);
        m_LastTouchWorldPosition = touchWorldPosition;
    }

    public virtual void OnTouchEnded(TouchEvent evt)
    {
        if (!m_IsDragged)
        {
            return;
        }

        m_IsDragged = false;
        transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - DRAG_DEPTH_OFFSET);

        if (m_ThreadingController != null)
        {
            m_ThreadingController.OnThreadableObjectDropped(this);
        }
    }

    #endregion

    #region Protected

    /// <summary>
    /// Tilts the dragged piece in the direction it is moved.
    /// </summary>
    protected virtual void SetRotation(TouchEvent evt)
    {
        Vector3 touchWorldPosition = GetWorldPosition(evt.position);
        float speedX = evt.deltaTime > 0f ? (touchWorldPosition.x - m_LastTouchWorldPosition.x) / evt.deltaTime : 0f;
        float tilt = Mathf.Clamp(-speedX * DRAG_TILT_FACTOR, -MAX_DRAG_TILT, MAX_DRAG_TILT);
        transform.eulerAngles = new Vector3(0f, 0f, tilt);
    }

    protected Vector3 GetWorldPosition(Vector2 screenPosition)
    {
        return CameraManager.Instance.MainCamera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0f));
    }

    #endregion
}
