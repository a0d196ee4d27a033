// Stand-in for the studio framework's ScrollDataItem: one entry of a ScrollData (an item id and the object a scroll list shows for it).
using System;
using UnityEngine;

public class ScrollDataItem : MonoBehaviour, IComparable<ScrollDataItem>
{
    public string m_ItemId = string.Empty;

    // Shown in the scroll list's container for this item (moved there while the list shows it).
    public GameObject m_ToBeDisplayed;

    public string ItemId
    {
        get { return m_ItemId; }
    }

    // The default order of a ScrollData's list: by object name.
    public int CompareTo(ScrollDataItem other)
    {
        if (other == null)
        {
            return 1;
        }
        return name.CompareTo(other.name);
    }
}
