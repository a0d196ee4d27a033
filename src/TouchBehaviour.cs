/*
 * Base touch handling for a TouchController: it converts each event's screen position to world
 * space through the main camera. It records the start, last and end positions and the latest
 * event's time delta. FlickBehaviour overrides the handlers and calls these base versions to keep
 * those fields current.
 */
using UnityEngine;

public class TouchBehaviour {
    public enum eAxis { X_AND_Y, X_ONLY, Y_ONLY }
    
    protected TouchController m_TouchController;

    protected float m_DeltaTime;
    protected Vector2 m_DeltaPosition = Vector2.zero;
    
    protected Vector3 m_StartPosition = Vector3.zero;
    protected Vector3 m_LastTouchWorldPosition = Vector3.zero;
    protected Vector3 m_EndPosition = Vector3.zero;
    protected Vector3 m_DraggingOffset = Vector3.zero;

    /// <summary>
    /// Stored for subclasses and the controller; no handler in this class applies it.
    /// </summary>
    protected eAxis m_LockAxis = eAxis.X_AND_Y;

    public TouchBehaviour( TouchController touchController ) { m_TouchController = touchController; }
    public Vector3 DraggingOffset { get { return m_DraggingOffset; } }
    public float DeltaTime { get { return m_DeltaTime; } }
    public Vector2 DeltaPosition { get { return m_DeltaPosition; } }
    public Vector3 StartPosition { get { return m_StartPosition; } }
    public Vector3 EndPosition { get { return m_EndPosition; } }
    public Vector3 LastTouchWorldPosition { get { return m_LastTouchWorldPosition; } }
    public eAxis LockAxis { get { return m_LockAxis; } set { m_LockAxis = value; } }

    ~TouchBehaviour() { m_TouchController = null; }

    public virtual void Initialize( TouchController controller ) { m_TouchController = controller; }

    /// <summary>
    /// m_LastTouchWorldPosition is not reset here, so the first move's delta is measured from the
    /// previous touch's last position, or from zero on the first touch.
    /// </summary>
    public virtual bool OnTouchBegan( TouchEvent evt ) {
        m_StartPosition = GetWorldPosition( evt.position );
        m_DeltaTime = 0f;

        return true;
    }

    public virtual void OnTouchMoved( TouchEvent evt ) {
        Vector3 previousPosition = m_LastTouchWorldPosition;
        // Holds only this event's delta, not a running total as FlickBehaviour keeps.
        m_DeltaTime = evt.deltaTime;
        m_LastTouchWorldPosition = GetWorldPosition( evt.position );
        m_DeltaPosition = m_LastTouchWorldPosition - previousPosition; 
    }

    public virtual void OnTouchEnded( TouchEvent evt ) {
        m_DeltaTime = evt.deltaTime;
        m_EndPosition = GetWorldPosition( evt.position );
    }

    protected Vector3 GetWorldPosition( Vector2 evtPosition ) {
        return CameraManager.Instance.MainCamera.ScreenToWorldPoint( new Vector3( evtPosition.x, evtPosition.y, 0f ) );
    }
}
