using UnityEngine;

/// <summary>
/// Can feed the list of ScrollDataItems with the item ids of only unlocked items or default items. 
/// Option to hide tray if there is only one item in the tray.
/// </summary>
public class LunchboxScrollData : LockedScrollData
{
	[SerializeField]
	private bool m_HideTrayOnSingleItem = true;
    public bool HideTrayOnSingleItem
    {
        get{ return m_HideTrayOnSingleItem; }
    }

    /// <summary>
    /// TraySheets can add the next item in the tray by invoking this function.
    /// </summary>
	public override void FeedComponentList()
	{
		// Items that are inactive, locked or hidden are destroyed, not just left out, so a later
		// feed no longer finds them.
		m_ComponentList.Clear();
		ScrollDataItem[] childAchievements = GetComponentsInChildren<ScrollDataItem>();
		foreach (ScrollDataItem achievement in childAchievements)
		{
			bool isActive = !ActiveItemManager.IsInstanceNull && ActiveItemManager.Instance.IsInactive(achievement.m_ItemId);
			bool temporaryLockedState = RewardManager.IsAchievementComplete(achievement.m_ItemId);
            bool isAchievement = RewardManager.IsAchievement(achievement.m_ItemId);
            bool isDefaultKey = RewardManager.IsDefaultItem(achievement.m_ItemId);
            bool isLocked = isAchievement && !isDefaultKey && !temporaryLockedState;
			if (isActive || isLocked || HiddenItems.Contains(achievement.m_ItemId))
            {
                if (null != achievement.m_ToBeDisplayed)
                {
                    Destroy(achievement.m_ToBeDisplayed);
                }
				Destroy(achievement.gameObject);
			}
			else
			{
				m_ComponentList.Add(achievement);
			}
		}
		
		SortComponentList();
	}
}
