using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the laces of a threading item (the skewers of the kebab) and the pieces threaded on
/// them. Adding or removing a piece raises m_OnThreadableObjectAdded / m_OnThreadableObjectRemoved
/// and notifies observers with an eThreadEvents; when the laces become full or stop being full,
/// observers are notified with the eThreadState.
/// </summary>
public class ThreadController : Subject
{
    public delegate void ThreadLaceEventDelegate(ThreadableObject threadableObject);

    public enum eThreadEvents
    {
        THREADABLE_OBJECT_ADDED = 0,
        THREADABLE_OBJECT_REMOVED
    }

    public enum eThreadState
    {
        NOT_FULL = 0,
        FULL
    }

    protected const float DEFAULT_THREADABLE_OBJECT_WIDTH = 100f;
    /// <summary>
    /// A piece dropped within this distance (world units) of a lace goes on it.
    /// </summary>
    protected const float DEFAULT_THREADING_DISTANCE = 100f;

    public ThreadLaceEventDelegate m_OnThreadableObjectAdded;
    public ThreadLaceEventDelegate m_OnThreadableObjectRemoved;

    /// <summary>
    /// The laces; the ThreadingLace components under this object when not set.
    /// </summary>
    [SerializeField]
    protected List<ThreadingLace> m_ThreadingLaces = new List<ThreadingLace>();
    [SerializeField]
    protected float m_MaxThreadableObjectWidth = DEFAULT_THREADABLE_OBJECT_WIDTH;
    [SerializeField]
    protected float m_ThreadingDistance = DEFAULT_THREADING_DISTANCE;

    protected eThreadState m_ThreadState = eThreadState.NOT_FULL;

    #region Properties

    public List<ThreadingLace> ThreadingLaces
    {
        get
        {
            if (m_ThreadingLaces == null || m_ThreadingLaces.Count == 0)
            {
                m_ThreadingLaces = new List<ThreadingLace>(GetComponentsInChildren<ThreadingLace>(true));
            }

            return m_ThreadingLaces;
        }
    }

    /// <summary>
    /// True once every lace holds as many pieces as it can (and there is at least one lace).
    /// </summary>
    public bool ThreadingLaceIsFull
    {
        get
        {
            if (ThreadingLaces.Count == 0)
            {
                return false;
            }

            foreach (ThreadingLace lace in ThreadingLaces)
            {
                if (lace != null && !lace.IsFull)
                {
                    return false;
                }
            }

            return true;
        }
    }

    public eThreadState ThreadState
    {
        get { return m_ThreadState; }
    }

    #endregion

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_OnThreadableObjectAdded = null;
        m_OnThreadableObjectRemoved = null;
    }

    #region Public

    /// <summary>
    /// Measures the laces again (the item has been put in place) and re-places the pieces.
    /// </summary>
    public void RebuildCurves()
    {
        foreach (ThreadingLace lace in ThreadingLaces)
        {
            if (lace != null)
            {
                lace.SlotWidth = m_MaxThreadableObjectWidth;
                lace.RebuildCurve();
                lace.PlaceThreadableObjects();
            }
        }

        UpdateThreadState();
    }

    /// <summary>
    /// Width of one slot on the laces, the widest piece that can be threaded. A width that is not
    /// positive is ignored.
    /// </summary>
    public void SetMaxThreadableObjectWidth(float width)
    {
        if (width <= 0f)
        {
            return;
        }

        m_MaxThreadableObjectWidth = width;
        RebuildCurves();
    }

    /// <summary>
    /// The lace a piece dropped at a position goes on: the closest lace within the threading
    /// distance that still has room, or null.
    /// </summary>
    public ThreadingLace FindLace(Vector3 position)
    {
        ThreadingLace bestLace = null;
        float bestDistance = m_ThreadingDistance;

        foreach (ThreadingLace lace in ThreadingLaces)
        {
            if (lace == null)
            {
                continue;
            }

            // The item may have moved since the laces were measured.
            lace.SlotWidth = m_MaxThreadableObjectWidth;
            lace.RebuildCurve();

            if (lace.IsFull)
            {
                continue;
            }

            float distanceToCurve;
            lace.Project(position, out distanceToCurve);

            if (distanceToCurve <= bestDistance)
            {
                bestDistance = distanceToCurve;
                bestLace = lace;
            }
        }

        return bestLace;
    }

    /// <summary>
    /// Threads a piece on the lace closest to where it was dropped; false when no lace takes it.
    /// </summary>
    public bool AddThreadableObject(ThreadableObject threadableObject, Vector3 position)
    {
        if (threadableObject == null)
        {
            return false;
        }

        ThreadingLace lace = FindLace(position);

        if (lace == null)
        {
            return false;
        }

        lace.ThreadableObjects.Insert(lace.GetInsertionIndex(position), threadableObject);
        threadableObject.Lace = lace;
        lace.PlaceThreadableObjects();

        if (m_OnThreadableObjectAdded != null)
        {
            m_OnThreadableObjectAdded(threadableObject);
        }

        NotifyObservers(eThreadEvents.THREADABLE_OBJECT_ADDED);
        UpdateThreadState();
        return true;
    }

    /// <summary>
    /// Takes a piece off its lace; the pieces after it slide down.
    /// </summary>
    public void RemoveThreadableObject(ThreadableObject threadableObject)
    {
        if (threadableObject == null || threadableObject.Lace == null)
        {
            return;
        }

        ThreadingLace lace = threadableObject.Lace;
        lace.ThreadableObjects.Remove(threadableObject);
        threadableObject.Lace = null;
        lace.PlaceThreadableObjects();

        if (m_OnThreadableObjectRemoved != null)
        {
            m_OnThreadableObjectRemoved(threadableObject);
        }

        NotifyObservers(eThreadEvents.THREADABLE_OBJECT_REMOVED);
        UpdateThreadState();
    }

    #endregion

    protected virtual void UpdateThreadState()
    {
        eThreadState state = ThreadingLaceIsFull ? eThreadState.FULL : eThreadState.NOT_FULL;

        if (state != m_ThreadState)
        {
            m_ThreadState = state;
            NotifyObservers(m_ThreadState);
        }
    }
}
