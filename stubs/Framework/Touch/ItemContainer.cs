// Stand-in for the studio framework's ItemContainer: the touchable slot of a scroll list that holds one ScrollDataItem's object; a tap on it (or a scroll of the list from it) is reported through its ScrollItemController.
using ChocolateChip;
using UnityEngine;

public class ItemContainer : MonoBehaviour, ITouchable
{
    public string m_ItemId = string.Empty;

    public AudioClip m_SFXTouchEnded;

    // Whether the list runs vertically (a move along it scrolls the list).
    public bool m_IsVertical;

    // World distance the finger moves before the touch counts as a scroll or a drag instead of a tap.
    public float m_DragDeltaTolerance = 10f;

    // Whether a touch that begins outside the list's own collider is taken.
    public bool m_HandleTouchesOutOfBounds = true;

    protected TouchableComponent m_TouchableComponent;
    protected ScrollItemController m_ScrollController;
    protected TouchStates m_TouchState = TouchStates.TouchNone;
    protected TouchSubStates m_TouchSubState = TouchSubStates.TouchNone;

    private TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Medium;
    private Vector3 m_TouchStartPosition;
    private Vector3 m_LastTouchPosition;
    private Vector3 m_CurrentTouchedPosition;

    public ScrollDataItem ScrollDataItem { get; set; }

    // The object shown in this container.
    public GameObject Item { get; set; }

    public ScrollItemController ScrollController
    {
        get { return m_ScrollController; }
        set { m_ScrollController = value; }
    }

    public TouchHandler.Priority TouchPriority
    {
        get { return m_TouchPriority; }
        set { m_TouchPriority = value ?? TouchHandler.Priority.Medium; }
    }

    // Where the finger is, in the world.
    public Vector3 CurrentTouchedPosition
    {
        get { return m_CurrentTouchedPosition; }
    }

    // Where the current or last touch is: with TouchSubState it tells observers what happened
    // (TouchEnd + TouchTap: a tap; TouchMove + TouchDrag: a drag; TouchEnd + TouchDrag: a drop).
    public TouchStates TouchState
    {
        get { return m_TouchState; }
    }

    public TouchSubStates TouchSubState
    {
        get { return m_TouchSubState; }
    }

    protected virtual void Awake()
    {
        m_TouchableComponent = new TouchableComponent(this, true);
        m_TouchableComponent.RegisterTouchComponent(m_TouchPriority);
        m_TouchableComponent.getTouchHandler().m_PrioritySource = () => m_TouchPriority;
    }

    protected virtual void OnDestroy()
    {
        if (m_TouchableComponent != null)
        {
            m_TouchableComponent.UnregisterTouchComponent();
            m_TouchableComponent = null;
        }
    }

    public virtual bool OnTouchBegan(TouchEvent evt)
    {
        Vector3 touch = TouchManager.ScreenToWorld(evt.position);
        if (!m_HandleTouchesOutOfBounds && ScrollController != null && !ScrollController.Contains(touch))
        {
            return false;
        }
        m_TouchStartPosition = touch;
        m_LastTouchPosition = touch;
        m_CurrentTouchedPosition = touch;
        m_TouchState = TouchStates.TouchStart;
        m_TouchSubState = TouchSubStates.TouchNone;
        if (ScrollController != null)
        {
            ScrollController.OnScrollTouchBegan(ScrollController.ContainerScrollTouch, touch);
        }
        return true;
    }

    public virtual void OnTouchMoved(TouchEvent evt)
    {
        if (m_TouchState == TouchStates.TouchEnd || m_TouchState == TouchStates.TouchNone)
        {
            return;
        }
        Vector3 touch = TouchManager.ScreenToWorld(evt.position);
        m_CurrentTouchedPosition = touch;
        m_TouchState = TouchStates.TouchMove;

        if (m_TouchSubState == TouchSubStates.TouchNone)
        {
            Vector3 moved = touch - m_TouchStartPosition;
            if (new Vector2(moved.x, moved.y).magnitude > m_DragDeltaTolerance)
            {
                float along = m_IsVertical ? Mathf.Abs(moved.y) : Mathf.Abs(moved.x);
                float across = m_IsVertical ? Mathf.Abs(moved.x) : Mathf.Abs(moved.y);
                m_TouchSubState = across > along && CanDrag() ? TouchSubStates.TouchDrag : TouchSubStates.TouchScroll;
                OnTouchSubStateDecided(touch);
            }
        }

        if (m_TouchSubState == TouchSubStates.TouchScroll && ScrollController != null)
        {
            ScrollController.OnScrollTouchMoved(ScrollController.ContainerScrollTouch, touch, evt.deltaTime);
        }
        else if (m_TouchSubState == TouchSubStates.TouchDrag)
        {
            OnDragMoved(touch);
        }
        m_LastTouchPosition = touch;
    }

    public virtual void OnTouchEnded(TouchEvent evt)
    {
        if (m_TouchState == TouchStates.TouchEnd || m_TouchState == TouchStates.TouchNone)
        {
            return;
        }
        m_CurrentTouchedPosition = TouchManager.ScreenToWorld(evt.position);
        m_TouchState = TouchStates.TouchEnd;
        if (m_TouchSubState == TouchSubStates.TouchNone)
        {
            m_TouchSubState = evt.phase == TouchPhase.Canceled ? TouchSubStates.TouchNone : TouchSubStates.TouchTap;
        }
        if (ScrollController != null)
        {
            ScrollController.OnScrollTouchEnded(ScrollController.ContainerScrollTouch);
        }
        CheckEndTapAction(evt);
    }

    // Reports the end of the touch: a tap, or (in DraggableItemContainer) a drop.
    protected virtual void CheckEndTapAction(TouchEvent evt)
    {
        if (m_TouchSubState == TouchSubStates.TouchTap)
        {
            ReportTouch();
        }
    }

    protected virtual bool CanDrag()
    {
        return false;
    }

    protected virtual void OnTouchSubStateDecided(Vector3 touch)
    {
    }

    protected virtual void OnDragMoved(Vector3 touch)
    {
    }

    // Tells the list's observers about this container's touch (TouchState and TouchSubState).
    protected void ReportTouch()
    {
        if (ScrollController != null)
        {
            ScrollController.OnItemContainerTouched(this);
        }
    }

    // Gives a copy of this container (made by Instantiate) this container's setup.
    internal void CopySetupTo(ItemContainer copy)
    {
        copy.m_ItemId = m_ItemId;
        copy.m_SFXTouchEnded = m_SFXTouchEnded;
        copy.m_IsVertical = m_IsVertical;
        copy.m_DragDeltaTolerance = m_DragDeltaTolerance;
        copy.m_HandleTouchesOutOfBounds = m_HandleTouchesOutOfBounds;
        copy.ScrollDataItem = ScrollDataItem;
        copy.ScrollController = ScrollController;
        copy.TouchPriority = TouchPriority;
        copy.Item = null;
        if (Item != null && Item.transform.parent == transform)
        {
            int index = Item.transform.GetSiblingIndex();
            if (index < copy.transform.childCount)
            {
                copy.Item = copy.transform.GetChild(index).gameObject;
            }
        }
    }
}
