/*
 * Acts as the bowl end of a spoon transfer. It owns a list of anchors, each with a dragging zone,
 * and reports which anchor a tool position falls into. That anchor is remembered as the current
 * one, and transfer start and completion are forwarded to it. An anchor counts as unfilled while
 * its dragging zone collider is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
public class SpoonBowlReceiver : Bowl, ISpoonTransferReceiver
{
    [SerializeField]
    protected List<SpoonTransferAnchor> m_Anchors = new List<SpoonTransferAnchor>();
    protected SpoonTransferAnchor m_CurrentAnchor;
    public virtual void Init()
    {
        List<SpoonTransferAnchor>.Enumerator enumerator = this.m_Anchors.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SpoonTransferAnchor current = enumerator.Current;
            // Re-enables every zone, so all anchors count as unfilled again.
            current.gameObject.SetActive(true);
            current.m_DraggingZone.enabled = true;
        }
    }

    public SpoonTransferAnchor IsToolInDraggingZone(Vector3 toolPosition)
    {
        List<SpoonTransferAnchor>.Enumerator enumerator = this.m_Anchors.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SpoonTransferAnchor current = enumerator.Current;
            if (current.IsToolInDraggingZone(toolPosition))
            {
                // Anchors are tested in list order and the first hit wins; a miss returns null but
                // leaves the previous current anchor in place.
                this.m_CurrentAnchor = current;
                return current;
            }
        }
        return null;
    }

    public SpoonTransferAnchor GetCurrentAnchor()
    {
        return this.m_CurrentAnchor;
    }

    public virtual void OnTransferStarted()
    {
        if (this.m_CurrentAnchor != null)
        {
            this.m_CurrentAnchor.OnTransferStarted();
        }
    }

    public virtual void OnTransferCompleted()
    {
        if (this.m_CurrentAnchor != null)
        {
            this.m_CurrentAnchor.OnTransferCompleted();
        }
    }

    public int GetNumberOfRecipientsUnfilled()
    {
        int unfilledCount = 0;
        List<SpoonTransferAnchor>.Enumerator enumerator = this.m_Anchors.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SpoonTransferAnchor current = enumerator.Current;
            // OnDraggingZoneReached disables the zone, so with 3 anchors and one reached this
            // returns 2.
            if (current.m_DraggingZone.enabled)
            {
                unfilledCount++;
            }
        }
        return unfilledCount;
    }
}
