// Stand-in for the studio framework's LockedScrollData: scroll data whose items are ordered with the unlocked ones (LockableItem) first.
using System.Collections.Generic;
using System.Linq;

public class LockedScrollData : ScrollData
{
    public override void FeedComponentList()
    {
        base.FeedComponentList();
        SortComponentList();
    }

    // Unlocked items first; the order within each group is kept.
    protected virtual void SortComponentList()
    {
        List<ScrollDataItem> sorted = m_ComponentList.OrderBy(item => item != null && LockableItem.IsItemUnlocked(item.m_ItemId) ? 0 : 1).ToList();
        m_ComponentList.Clear();
        m_ComponentList.AddRange(sorted);
    }
}
