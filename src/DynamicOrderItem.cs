/*
 * Holds an item name and a locked flag. The flag starts as the value passed to the constructor.
 * UpdateLockedStatus then resets it to the inverse of LockableItem.IsItemUnlocked for that name,
 * so IsItemLocked shows the state as of the last refresh.
 */
using UnityEngine;

public class DynamicOrderItem
{
    protected string m_ItemName;
    protected bool m_IsItemLocked = false;

    public DynamicOrderItem(string itemName, bool isLocked)
    {
        m_ItemName = itemName;
        m_IsItemLocked = isLocked;
    }

    public string ItemName
    {
        get
        {
            return m_ItemName;
        }
    }

    public bool IsItemLocked
    {
        get
        {
            return m_IsItemLocked;
        }
    }

    /// <summary>
    /// Refreshes the locked status from the item's current unlock state.
    /// </summary>
    public void UpdateLockedStatus()
    {
        m_IsItemLocked = !LockableItem.IsItemUnlocked(m_ItemName);
    }
}
