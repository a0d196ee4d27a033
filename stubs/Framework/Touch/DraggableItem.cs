// Stand-in for the studio framework's DraggableItem: an object dragged by touch (its collider) that reports whether it is over one of its target zones, and goes back when dropped outside them.
using System.Collections.Generic;
using UnityEngine;

public class DraggableItem : Subject, ITouchable
{
    public enum eState
    {
        DRAG_START,
        DRAG_MOVED_INSIDE_ZONE,
        DRAG_INFLIGHT_OUTSIDE_ZONE,
        DRAG_ENDED_INSIDE_ZONE,
        DRAG_ENDED_OUTSIDE_ZONE
    }

    // The item is inside a zone when its position is over the zone's collider.
    public List<BoxCollider2D> m_TargetZones = new List<BoxCollider2D>();

    public bool m_AllowDragging = true;

    public TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Medium;

    protected TouchableComponent m_TouchableComponent;

    // Where a drop outside every zone sends the item back.
    protected Vector3 m_InitialPosition;

    protected bool m_IsDragging;

    private Vector3 m_DragOffset;

    protected virtual void Start()
    {
        m_TouchableComponent = new TouchableComponent(this, true);
        m_TouchableComponent.RegisterTouchComponent(m_TouchPriority);
        // Where the item starts until its owner resets it; set directly, so a subclass whose first
        // ResetInitialPosition is the one that counts (the muffin cups) still gets that call.
        m_InitialPosition = transform.position;
    }

    protected override void OnDestroy()
    {
        if (m_TouchableComponent != null)
        {
            m_TouchableComponent.UnregisterTouchComponent();
            m_TouchableComponent = null;
        }
        base.OnDestroy();
    }

    public virtual void ResetInitialPosition()
    {
        m_InitialPosition = transform.position;
    }

    // The first enabled target zone the item is over, or null.
    public BoxCollider2D GetInsideZoneCollider()
    {
        if (m_TargetZones == null)
        {
            return null;
        }
        Vector2 position = new Vector2(transform.position.x, transform.position.y);
        foreach (BoxCollider2D zone in m_TargetZones)
        {
            if (zone != null && zone.OverlapPoint(position))
            {
                return zone;
            }
        }
        return null;
    }

    public virtual bool OnTouchBegan(TouchEvent evt)
    {
        if (!m_AllowDragging)
        {
            return false;
        }
        Vector3 touch = TouchManager.ScreenToWorld(evt.position);
        m_DragOffset = transform.position - new Vector3(touch.x, touch.y, transform.position.z);
        m_IsDragging = true;
        NotifyObservers(eState.DRAG_START);
        return true;
    }

    public virtual void OnTouchMoved(TouchEvent evt)
    {
        if (!m_IsDragging)
        {
            return;
        }
        Vector3 touch = TouchManager.ScreenToWorld(evt.position);
        transform.position = new Vector3(touch.x, touch.y, transform.position.z) + m_DragOffset;
        NotifyObservers(GetInsideZoneCollider() != null ? eState.DRAG_MOVED_INSIDE_ZONE : eState.DRAG_INFLIGHT_OUTSIDE_ZONE);
    }

    public virtual void OnTouchEnded(TouchEvent evt)
    {
        if (!m_IsDragging)
        {
            return;
        }
        m_IsDragging = false;
        if (evt.phase != TouchPhase.Canceled && GetInsideZoneCollider() != null)
        {
            OnItemDropInsideZone();
        }
        else
        {
            transform.position = m_InitialPosition;
            NotifyObservers(eState.DRAG_ENDED_OUTSIDE_ZONE);
        }
    }

    protected virtual void OnItemDropInsideZone()
    {
        NotifyObservers(eState.DRAG_ENDED_INSIDE_ZONE);
    }
}
