// Stand-in for the studio framework's DraggableItemContainer: an ItemContainer that can also be dragged out of its scroll list; a copy takes its slot while it is dragged, and its drop is reported to the list's observers.
using ChocolateChip;
using UnityEngine;

public class DraggableItemContainer : ItemContainer
{
    // While true no container starts a drag (the threading step clears it when a dragged piece is
    // threaded).
    public static bool m_ThreadableActive = false;

    // Whether the dragged container is destroyed once dropped (its copy stays in the list);
    // otherwise it goes back to its slot.
    public bool m_AutoDestroy = true;

    // Whether the container is moving back to its slot; it goes back at once here, so never.
    protected bool m_IsAnimating;

    private GameObject m_SlotCopy;
    private int m_SlotIndex = -1;
    private Vector3 m_DragOffset;

    public DraggableItemContainerManager ItemContainersManager { get; set; }

    protected override void CheckEndTapAction(TouchEvent evt)
    {
        base.CheckEndTapAction(evt);
        if (m_TouchSubState == TouchSubStates.TouchDrag)
        {
            if (evt.phase == TouchPhase.Canceled)
            {
                // A cancelled drag drops nothing: the container goes back.
                FinishDrag(true);
                return;
            }
            // The drop is reported where it happened, then the container leaves or goes back.
            ReportTouch();
            FinishDrag(!m_AutoDestroy);
        }
    }

    // Ends a drag at once: the container goes back to its slot, and no drop is reported; the rest of
    // the touch is ignored.
    public void CancelDragging()
    {
        if (m_TouchSubState == TouchSubStates.TouchDrag)
        {
            FinishDrag(true);
        }
        m_TouchState = TouchStates.TouchEnd;
        m_TouchSubState = TouchSubStates.TouchNone;
        if (ScrollController != null)
        {
            ScrollController.OnScrollTouchEnded(ScrollController.ContainerScrollTouch);
        }
    }

    protected override bool CanDrag()
    {
        if (m_ThreadableActive || ScrollController == null)
        {
            return false;
        }
        DraggableScrollDataItem draggableData = ScrollDataItem as DraggableScrollDataItem;
        return draggableData == null || draggableData.m_IsDraggable;
    }

    protected override void OnTouchSubStateDecided(Vector3 touch)
    {
        if (m_TouchSubState != TouchSubStates.TouchDrag)
        {
            return;
        }
        m_DragOffset = transform.position - new Vector3(touch.x, touch.y, transform.position.z);
        m_SlotIndex = ScrollController.ItemContainers.IndexOf(gameObject);
        if (m_SlotIndex >= 0)
        {
            // A copy takes this container's slot in the list while it is dragged.
            m_SlotCopy = ItemContainersManager != null
                ? ItemContainersManager.Clone(gameObject)
                : DraggableItemContainerManager.CloneInPlace(gameObject);
            ItemContainer copy = m_SlotCopy.GetComponent<ItemContainer>();
            if (copy != null)
            {
                CopySetupTo(copy);
            }
            ScrollController.ReplaceItemContainer(m_SlotIndex, m_SlotCopy);
        }
    }

    protected override void OnDragMoved(Vector3 touch)
    {
        transform.position = new Vector3(touch.x, touch.y, transform.position.z) + m_DragOffset;
        ReportTouch();
    }

    private void FinishDrag(bool backToSlot)
    {
        if (m_SlotIndex >= 0 && ScrollController != null && m_SlotCopy != null)
        {
            if (backToSlot)
            {
                ScrollController.ReplaceItemContainer(m_SlotIndex, gameObject);
                Destroy(m_SlotCopy);
            }
            else
            {
                Destroy(gameObject);
            }
        }
        m_SlotCopy = null;
        m_SlotIndex = -1;
    }
}
