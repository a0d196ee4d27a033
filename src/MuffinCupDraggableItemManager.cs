using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Stack of muffin cups loaded for the chosen cup design. Each cup is a draggable item whose
/// targets are the holes of the muffin plate. A cup dragged from the tray is played as a drag of
/// the top cup of the stack to where the tray item was dropped. When the last cup has been placed
/// observers get "EMPTYLIST".
/// </summary>
public class MuffinCupDraggableItemManager : Subject
{
    public const string EMPTY_LIST_EVENT = "EMPTYLIST";

    /// <summary>
    /// The cups of the stack; the MuffinCupDraggableItem components under this object when not
    /// set.
    /// </summary>
    [SerializeField]
    protected List<MuffinCupDraggableItem> m_Cups = new List<MuffinCupDraggableItem>();

    /// <summary>
    /// Cup standing for the tray item being dragged.
    /// </summary>
    protected MuffinCupDraggableItem m_DraggedCup;

    public List<MuffinCupDraggableItem> Cups
    {
        get { return m_Cups; }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_Cups.Clear();
        m_DraggedCup = null;
    }

    /// <summary>
    /// Collects the cups and makes each one ready to be dragged from where it stands.
    /// </summary>
    public void Initialize()
    {
        if (m_Cups.Count == 0)
        {
            m_Cups.AddRange(GetComponentsInChildren<MuffinCupDraggableItem>());
        }

        foreach (MuffinCupDraggableItem cup in m_Cups)
        {
            cup.ResetInitialPosition();
            cup.Enable();
        }
    }

    public void RegisterCupObserver(IObserver observer)
    {
        foreach (MuffinCupDraggableItem cup in m_Cups)
        {
            cup.RegisterObserver(observer);
        }
    }

    /// <summary>
    /// The cups' drop zones become the holes (2D box colliders) of the target.
    /// </summary>
    public void SetAnchorTarget(GameObject anchorTarget)
    {
        BoxCollider2D[] holes = anchorTarget.GetComponentsInChildren<BoxCollider2D>();

        foreach (MuffinCupDraggableItem cup in m_Cups)
        {
            if (cup.m_TargetZones == null)
            {
                cup.m_TargetZones = new List<BoxCollider2D>();
            }

            cup.m_TargetZones.Clear();
            cup.m_TargetZones.AddRange(holes);
        }
    }

    /// <summary>
    /// A cup was placed: it leaves the stack. The last one empties it.
    /// </summary>
    public void Remove(MuffinCupDraggableItem cup)
    {
        m_Cups.Remove(cup);

        if (m_DraggedCup == cup)
        {
            m_DraggedCup = null;
        }

        if (m_Cups.Count == 0)
        {
            NotifyObservers(EMPTY_LIST_EVENT);
        }
    }

    /// <summary>
    /// A tray item is being dragged: the top cup stands for it, shown or not (the tray shows its
    /// own copy while dragging).
    /// </summary>
    public void DraggingFromTray(Vector3 trayItemPosition, bool showDraggedCup)
    {
        m_DraggedCup = GetTopCup();
        ToggleDraggedCupRenderers(showDraggedCup);
    }

    /// <summary>
    /// The tray item was dropped: the cup standing for it is shown again and dragged there, so it
    /// lands in a hole or goes back to the stack like a cup dragged by hand.
    /// </summary>
    public void DragTouchEnded(Vector3 dropPosition)
    {
        MuffinCupDraggableItem cup = (m_DraggedCup != null) ? m_DraggedCup : GetTopCup();

        if (cup == null)
        {
            return;
        }

        m_DraggedCup = cup;
        ToggleDraggedCupRenderers(true);

        ITouchable touchable = cup as ITouchable;

        if (touchable != null)
        {
            Vector3 start = cup.transform.position;
            Vector3 end = new Vector3(dropPosition.x, dropPosition.y, start.z);

            if (touchable.OnTouchBegan(CreateTouchEvent(start, TouchPhase.Began)))
            {
                touchable.OnTouchMoved(CreateTouchEvent(end, TouchPhase.Moved));
                touchable.OnTouchEnded(CreateTouchEvent(end, TouchPhase.Ended));
            }
        }

        m_DraggedCup = null;
    }

    public void ToggleDraggedCupRenderers(bool enable)
    {
        if (m_DraggedCup == null)
        {
            return;
        }

        foreach (Renderer cupRenderer in m_DraggedCup.GetComponentsInChildren<Renderer>(true))
        {
            cupRenderer.enabled = enable;
        }
    }

    /// <summary>
    /// The cup drawn in front, last in the stack.
    /// </summary>
    protected MuffinCupDraggableItem GetTopCup()
    {
        for (int i = m_Cups.Count - 1; i >= 0; i--)
        {
            if (m_Cups[i] != null)
            {
                return m_Cups[i];
            }
        }

        return null;
    }

    protected TouchEvent CreateTouchEvent(Vector3 worldPosition, TouchPhase phase)
    {
        // Draggable items read touches through the main camera, so the point goes back through
        // it (a world point is its own screen point without one).
        Camera mainCamera = Camera.main;
        Vector3 screenPosition = (mainCamera != null) ? mainCamera.WorldToScreenPoint(worldPosition) : worldPosition;

        TouchEvent evt = new TouchEvent();
        evt.position = new Vector2(screenPosition.x, screenPosition.y);
        evt.phase = phase;
        evt.deltaTime = Time.deltaTime;
        return evt;
    }
}
