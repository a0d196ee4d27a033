using UnityEngine;
using ChocolateChip;

/// <summary>
/// Threads tray items onto the laces of its item (the kebab skewers). It observes the tray's
/// scroll item controller: an item dropped over a lace becomes a threadable piece (a copy of the
/// tray item's display object) threaded on it; dropped elsewhere, the piece is deleted. Threaded
/// pieces can be picked up again and moved or dragged off. The delegates tell the step view each
/// time a piece is created, inserted or deleted and when the laces become full or stop being full.
/// </summary>
public class ThreadingController : SubjectObserver
{
    public delegate void ThreadingEventDelegate();

    public ThreadingEventDelegate m_OnThreadableObjectCreation;
    public ThreadingEventDelegate m_OnThreadableObjectDeletion;
    public ThreadingEventDelegate m_OnThreadableObjectInsertion;
    public ThreadingEventDelegate m_OnThreadingLaceFull;
    public ThreadingEventDelegate m_OnThreadingLaceNotFull;

    protected ThreadController m_ThreadController;

    /// <summary>
    /// The laces holder; the controller observes it for the laces becoming full.
    /// </summary>
    public ThreadController ThreadController
    {
        get { return m_ThreadController; }
        set
        {
            if (m_ThreadController == value)
            {
                return;
            }

            if (m_ThreadController != null)
            {
                m_ThreadController.UnregisterObserver(this);
            }

            m_ThreadController = value;

            if (m_ThreadController != null)
            {
                m_ThreadController.RegisterObserver(this);
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_ThreadController != null)
        {
            m_ThreadController.UnregisterObserver(this);
            m_ThreadController = null;
        }

        m_OnThreadableObjectCreation = null;
        m_OnThreadableObjectDeletion = null;
        m_OnThreadableObjectInsertion = null;
        m_OnThreadingLaceFull = null;
        m_OnThreadingLaceNotFull = null;
    }

    /// <summary>
    /// The laces get one slot per piece of the widest threadable piece of the tray.
    /// </summary>
    public virtual void CalculateMaxThreadableObjectWidth(ScrollData scrollData)
    {
        float maxWidth = float.MinValue;

        if (scrollData != null)
        {
            foreach (ScrollDataItem item in scrollData.m_ComponentList)
            {
                if (item == null || item.m_ToBeDisplayed == null)
                {
                    continue;
                }

                ThreadableObject threadable = item.m_ToBeDisplayed.GetComponent<ThreadableObject>();
                BoxCollider threadableCollider = (threadable != null) ? threadable.GetComponent<BoxCollider>() : null;

                if (threadableCollider != null && threadableCollider.size.x > maxWidth)
                {
                    maxWidth = threadableCollider.size.x;
                }
            }
        }

        if (m_ThreadController != null)
        {
            m_ThreadController.SetMaxThreadableObjectWidth(maxWidth);
        }
    }

    #region Observer

    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

        if (subject == m_ThreadController && args is ThreadController.eThreadState)
        {
            OnThreadStateChanged((ThreadController.eThreadState)args);
        }
        else if (subject is ScrollItemController && args is ItemContainer)
        {
            ItemContainer itemContainer = (ItemContainer)args;

            if (itemContainer.TouchSubState == TouchSubStates.TouchDrag)
            {
                if (itemContainer.TouchState == TouchStates.TouchEnd)
                {
                    OnItemDropped(itemContainer);
                }
                else
                {
                    // One tray item at a time: no other drag starts until this one is threaded
                    // or deleted.
                    DraggableItemContainer.m_ThreadableActive = true;
                }
            }
        }
    }

    #endregion

    #region Threading

    /// <summary>
    /// A tray item was dropped: its piece goes on the lace under it, or nowhere.
    /// </summary>
    public virtual void OnItemDropped(ItemContainer itemContainer)
    {
        if (itemContainer == null || m_ThreadController == null)
        {
            return;
        }

        ThreadableObject threadableObject = CreateThreadableObject(itemContainer);

        if (threadableObject == null)
        {
            DraggableItemContainer.m_ThreadableActive = false;
            return;
        }

        Vector3 dropPosition = itemContainer.transform.position;
        threadableObject.transform.position = new Vector3(dropPosition.x, dropPosition.y, threadableObject.transform.position.z);

        OnThreadableObjectDropped(threadableObject);
    }

    /// <summary>
    /// A threaded piece is picked up: it leaves its lace while it is dragged.
    /// </summary>
    public virtual void OnThreadableObjectPicked(ThreadableObject threadableObject)
    {
        if (m_ThreadController != null && threadableObject.Lace != null)
        {
            m_ThreadController.RemoveThreadableObject(threadableObject);
        }
    }

    /// <summary>
    /// A piece was let go: threaded on the lace under it when one has room, deleted otherwise.
    /// </summary>
    public virtual void OnThreadableObjectDropped(ThreadableObject threadableObject)
    {
        if (m_ThreadController != null && m_ThreadController.AddThreadableObject(threadableObject, threadableObject.transform.position))
        {
            if (m_OnThreadableObjectInsertion != null)
            {
                m_OnThreadableObjectInsertion();
            }
        }
        else
        {
            DeleteThreadableObject(threadableObject);
        }
    }

    /// <summary>
    /// Makes the piece of a tray item from the item's display object.
    /// </summary>
    protected virtual ThreadableObject CreateThreadableObject(ItemContainer itemContainer)
    {
        ScrollDataItem scrollDataItem = itemContainer.ScrollDataItem;

        if (scrollDataItem == null || scrollDataItem.m_ToBeDisplayed == null)
        {
            return null;
        }

        ThreadableObject source = scrollDataItem.m_ToBeDisplayed.GetComponent<ThreadableObject>();

        if (source == null)
        {
            return null;
        }

        ThreadableObject threadableObject = null;
        source.Clone(ref threadableObject);

        if (threadableObject == null)
        {
            return null;
        }

        threadableObject.ItemId = itemContainer.m_ItemId;
        threadableObject.ThreadingController = this;
        // The copy has no parent yet: it takes the size the item has in the tray, and keeps it
        // when the lace takes it.
        threadableObject.transform.localScale = source.transform.lossyScale;
        threadableObject.gameObject.SetActive(true);

        if (m_OnThreadableObjectCreation != null)
        {
            m_OnThreadableObjectCreation();
        }

        return threadableObject;
    }

    protected virtual void DeleteThreadableObject(ThreadableObject threadableObject)
    {
        threadableObject.DisableTouchableComponent();
        Object.Destroy(threadableObject.gameObject);

        // Nothing got threaded, so another tray item may be dragged.
        DraggableItemContainer.m_ThreadableActive = false;

        if (m_OnThreadableObjectDeletion != null)
        {
            m_OnThreadableObjectDeletion();
        }
    }

    protected virtual void OnThreadStateChanged(ThreadController.eThreadState threadState)
    {
        switch (threadState)
        {
            case ThreadController.eThreadState.FULL:
                if (m_OnThreadingLaceFull != null)
                {
                    m_OnThreadingLaceFull();
                }
                break;
            case ThreadController.eThreadState.NOT_FULL:
                if (m_OnThreadingLaceNotFull != null)
                {
                    m_OnThreadingLaceNotFull();
                }
                break;
        }
    }

    #endregion
}
