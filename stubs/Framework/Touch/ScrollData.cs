// Stand-in for the studio framework's ScrollData: the list of ScrollDataItems (its children) that a ScrollItemController shows.
using System.Collections.Generic;
using UnityEngine;

public class ScrollData : MonoBehaviour
{
    public List<ScrollDataItem> m_ComponentList = new List<ScrollDataItem>();

    protected bool m_IsInitialized;

    private ScrollDataItem m_HighlightedData;

    protected virtual void Awake()
    {
        Initialization(false);
    }

    // Fills the list, once unless reset is true.
    public void Initialization(bool reset)
    {
        if (m_IsInitialized && !reset)
        {
            return;
        }
        m_IsInitialized = true;
        FeedComponentList();
    }

    public virtual void FeedComponentList()
    {
        m_ComponentList.Clear();
        m_ComponentList.AddRange(GetComponentsInChildren<ScrollDataItem>());
    }

    public ScrollDataItem GetScrollDataItemItemByItemId(string itemId)
    {
        // A list loaded as an asset has not been woken: it is filled on first use.
        Initialization(false);
        foreach (ScrollDataItem item in m_ComponentList)
        {
            if (item != null && item.m_ItemId == itemId)
            {
                return item;
            }
        }
        return null;
    }

    // The highlighted item (one at most): the previous one is unhighlighted.
    public ScrollDataItem HighlightedData
    {
        get { return m_HighlightedData; }
        set
        {
            if (m_HighlightedData == value)
            {
                return;
            }
            if (m_HighlightedData != null)
            {
                UnhighlightData(m_HighlightedData);
            }
            m_HighlightedData = value;
            if (value != null)
            {
                HighlightData(value);
            }
        }
    }

    protected virtual void HighlightData(ScrollDataItem dataItem)
    {
    }

    protected virtual void UnhighlightData(ScrollDataItem dataItem)
    {
    }

    // Shows or hides what the item displays (its own object when it names nothing to display).
    public virtual void SetComponentVisible(ScrollDataItem dataItem, bool visible)
    {
        if (dataItem == null)
        {
            return;
        }
        GameObject shown = dataItem.m_ToBeDisplayed != null ? dataItem.m_ToBeDisplayed : dataItem.gameObject;
        shown.SetActive(visible);
    }
}
