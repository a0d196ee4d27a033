using System.Collections;
using UnityEngine;

/// <summary>
/// The centred tray of the lunch box screens, whose items may be locked rewards. After a locked
/// item was chosen it scrolls to the nearest item that can be used (a default item or an earned
/// reward).
/// </summary>
public class LunchboxTrayController : CenteredTrayController
{
    /// <summary>
    /// After delay seconds, scrolls to the usable item nearest to the selected one.
    /// </summary>
    public void ScrollToNearestUnlocked(float delay)
    {
        StartCoroutine(ScrollToNearestUnlockedAfter(delay));
    }

    private IEnumerator ScrollToNearestUnlockedAfter(float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        string itemId = FindNearestUnlockedItemId();
        if (itemId != null)
        {
            ScrollToItem(itemId);
        }
    }

    private string FindNearestUnlockedItemId()
    {
        if (m_TrayDataController == null || m_TrayDataController.CurrentScrollData == null)
        {
            return null;
        }

        var items = m_TrayDataController.CurrentScrollData.m_ComponentList;
        int start = 0;
        ScrollDataItem selected = m_TrayDataController.m_ScrollItemController != null ? m_TrayDataController.m_ScrollItemController.GetSelectedComponent() : null;
        if (selected != null && items.IndexOf(selected) >= 0)
        {
            start = items.IndexOf(selected);
        }

        for (int distance = 0; distance < items.Count; distance++)
        {
            int after = start + distance;
            if (after < items.Count && IsUnlocked(items[after]))
            {
                return items[after].m_ItemId;
            }
            int before = start - distance;
            if (distance > 0 && before >= 0 && IsUnlocked(items[before]))
            {
                return items[before].m_ItemId;
            }
        }
        return null;
    }

    private static bool IsUnlocked(ScrollDataItem item)
    {
        return item != null && (RewardManager.IsDefaultItem(item.m_ItemId) || RewardManager.IsAchievementComplete(item.m_ItemId));
    }
}
