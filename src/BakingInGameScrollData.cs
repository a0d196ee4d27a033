/*
 * Filters, sorts and highlights the items of an in-game baking scroll list on top of the base
 * ScrollData. FeedComponentList lets the base build m_ComponentList, then destroys and removes
 * every entry whose item ID is in HiddenItems and sorts what is left. SetComponentVisible records
 * the given item's draggability in m_IsItemDraggable. HighlightData and UnhighlightData read that
 * shared field to lock or restore dragging while they toggle each BakingHighlightComponent under
 * the item.
 */
using UnityEngine;
using System.Collections.Generic;

public class BakingInGameScrollData : ScrollData
{
    protected bool m_HighlightSelectedItem = false;
    /// <summary>
    /// Item IDs matched against m_ItemId in FeedComponentList. They must be set before that call to
    /// take effect. The setter replaces the list rather than copying it.
    /// </summary>
    private List<string> m_HiddenItems = new List<string>();

    /// <summary>
    /// Draggability of the last item passed to SetComponentVisible, shared by all items rather than
    /// kept per item.
    /// </summary>
    protected bool m_IsItemDraggable = false;

    #region public properties

    public bool HighlightSelectedItem
    {
        get { return m_HighlightSelectedItem; }
        set { m_HighlightSelectedItem = value; }
    }

    public List<string> HiddenItems
    {
        get { return m_HiddenItems; }
        set { m_HiddenItems = value; }
    }

    #endregion //public proerties

    #region protected functions

    public override void FeedComponentList()
    {
        base.FeedComponentList();
        // Walks backwards so RemoveAt only shifts entries that have already been checked.
        for (int i = m_ComponentList.Count - 1; i >= 0; i-- )
        {
            if (m_HiddenItems.Contains(m_ComponentList[i].m_ItemId))
            {
                if (m_ComponentList[i].m_ToBeDisplayed != null)
                {
                    // The displayed object is destroyed separately from the component's own
                    // GameObject.
                    Destroy(m_ComponentList[i].m_ToBeDisplayed);
                }
                Destroy(m_ComponentList[i].gameObject);
                m_ComponentList.RemoveAt(i);
            }
        }
        // Sorts with the elements' default comparison after hidden entries are gone.
        m_ComponentList.Sort();
    }

    protected override void HighlightData(ScrollDataItem dataItem)
    {
        base.HighlightData(dataItem);
        if (dataItem != null)
        {
            BakingHighlightComponent[] highlightComponents = dataItem.m_ToBeDisplayed.GetComponentsInChildren<BakingHighlightComponent>(true);
            foreach (BakingHighlightComponent highlightComponent in highlightComponents)
            {
                highlightComponent.Highlight();
                // Forces dragging off only while the recorded draggability is false. This happens
                // only if the item has at least one highlight component.
                if (dataItem is DraggableScrollDataItem && !m_IsItemDraggable)
                {
                    ((DraggableScrollDataItem)dataItem).m_IsDraggable = false;
                }
            }
        }
    }

    protected override void UnhighlightData(ScrollDataItem dataItem)
    {
        base.UnhighlightData(dataItem);
        if (dataItem != null)
        {
            BakingHighlightComponent[] highlightComponents = dataItem.m_ToBeDisplayed.GetComponentsInChildren<BakingHighlightComponent>(true);
            foreach (BakingHighlightComponent highlightComponent in highlightComponents)
            {
                highlightComponent.Unhighlight();
                // Restores the recorded value: true if the last shown item was draggable, false
                // otherwise.
                if (dataItem is DraggableScrollDataItem)
                {
                    ((DraggableScrollDataItem)dataItem).m_IsDraggable = m_IsItemDraggable;
                }
            }
        }
    }

    public override void SetComponentVisible(ScrollDataItem dataItem, bool visible)
    {
        if (dataItem != null && dataItem is DraggableScrollDataItem)
        {
            // Captured before base runs, so later highlight calls restore this item's original
            // setting.
            m_IsItemDraggable = ((DraggableScrollDataItem)dataItem).m_IsDraggable;
        }
        base.SetComponentVisible(dataItem, visible);
    }

    #endregion //protected functions
}
