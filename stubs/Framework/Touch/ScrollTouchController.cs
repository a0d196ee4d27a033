// Stand-in for the studio framework's ScrollTouchController: the touch area (the colliders of its own object) that scrolls a ScrollItemController; it follows the scrolling touch (a press, or a scroll along the list) and measures its speed. A list also scrolls through one when its containers are dragged along it.
using UnityEngine;

public class ScrollTouchController : MonoBehaviour, ITouchable
{
    public enum TouchSubStates
    {
        // Touched without scrolling (yet).
        TouchPress,
        TouchScroll
    }

    // The list scrolled; the one on this object or its parents when unset.
    public ScrollItemController m_ScrollItemController;

    // Below the list's containers, which take the touches that begin on them.
    public TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Low;

    private TouchableComponent m_TouchableComponent;
    private TouchSubStates m_TouchSubState = TouchSubStates.TouchPress;
    private Vector3 m_StartPosition;
    private Vector3 m_LastPosition;
    private float m_Velocity;
    private bool m_IsTouching;

    public TouchSubStates TouchSubState
    {
        get { return m_TouchSubState; }
    }

    public bool IsTouching
    {
        get { return m_IsTouching; }
    }

    // The last move's speed along the list, in list units per second (positive scrolls forward).
    public float Velocity
    {
        get { return m_Velocity; }
    }

    // The whole move along the list since the touch began, in list units.
    public float Distance
    {
        get { return ScrollItemController != null ? ScrollItemController.AxisDelta(m_LastPosition - m_StartPosition) : 0f; }
    }

    // The move across the list since the touch began.
    public float CrossDistance
    {
        get { return ScrollItemController != null ? ScrollItemController.CrossDelta(m_LastPosition - m_StartPosition) : 0f; }
    }

    private ScrollItemController ScrollItemController
    {
        get
        {
            if (m_ScrollItemController == null)
            {
                m_ScrollItemController = GetComponentInParent<ScrollItemController>();
            }
            return m_ScrollItemController;
        }
    }

    protected void Start()
    {
        m_TouchableComponent = new TouchableComponent(this, true);
        m_TouchableComponent.OwnCollidersOnly = true;
        m_TouchableComponent.RegisterTouchComponent(m_TouchPriority);
    }

    protected void OnDestroy()
    {
        if (m_TouchableComponent != null)
        {
            m_TouchableComponent.UnregisterTouchComponent();
            m_TouchableComponent = null;
        }
    }

    public bool OnTouchBegan(TouchEvent evt)
    {
        if (ScrollItemController == null)
        {
            return false;
        }
        ScrollItemController.OnScrollTouchBegan(this, TouchManager.ScreenToWorld(evt.position));
        return true;
    }

    public void OnTouchMoved(TouchEvent evt)
    {
        if (ScrollItemController != null)
        {
            ScrollItemController.OnScrollTouchMoved(this, TouchManager.ScreenToWorld(evt.position), evt.deltaTime);
        }
    }

    public void OnTouchEnded(TouchEvent evt)
    {
        if (ScrollItemController != null)
        {
            ScrollItemController.OnScrollTouchEnded(this);
        }
    }

    internal void Began(Vector3 worldPosition)
    {
        m_IsTouching = true;
        m_TouchSubState = TouchSubStates.TouchPress;
        m_StartPosition = worldPosition;
        m_LastPosition = worldPosition;
        m_Velocity = 0f;
    }

    // Returns the move along the list (list units) since the last call.
    internal float Moved(Vector3 worldPosition, float deltaTime)
    {
        float delta = ScrollItemController != null ? ScrollItemController.AxisDelta(worldPosition - m_LastPosition) : 0f;
        m_LastPosition = worldPosition;
        if (delta != 0f)
        {
            m_TouchSubState = TouchSubStates.TouchScroll;
        }
        m_Velocity = deltaTime > 0f ? -delta / deltaTime : 0f;
        return delta;
    }

    internal void Ended()
    {
        m_IsTouching = false;
    }
}
