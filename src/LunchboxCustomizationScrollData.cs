/*
 * Fills the lunchbox scroll list through the base, then walks it from the end to the start. Each
 * item whose id is neither a default item nor a completed achievement, and which has something
 * displayed, has that display destroyed. A gift box instance takes its place, tinted from
 * GiftSetter's color table in rotating order. The list is finally sorted by the base and then by
 * CompareItemsByItemId, which puts completed or default items first by name and the rest after
 * them. The gift prefab is loaded from Resources once and then reused.
 */
using System.Collections;
using UnityEngine;

public class LunchboxCustomizationScrollData : LockedScrollData
{
    private const string DEFAULT_KEY = "Default";
    
    private const string GIFT_BOX_PREFAB_PATH = "Prefabs/GameScene/Tray/ScrollDataItem/GiftBoxContainer";
    
    private Object m_LoadedGiftPrefab;
    /// <summary>
    /// Loaded on first use and cached; if Resources.Load returns null the load is retried on the
    /// next access.
    /// </summary>
    public Object LoadedGiftPrefab
    {
        get
        {
            if (null == m_LoadedGiftPrefab)
            {
                m_LoadedGiftPrefab = Resources.Load(GIFT_BOX_PREFAB_PATH);
            }
            return m_LoadedGiftPrefab;
        }
    }
    
	[SerializeField]
	private bool m_HideTrayOnSingleItem = true;
    public bool HideTrayOnSingleItem
    {
        get{ return m_HideTrayOnSingleItem; }
    }
    
    public override void FeedComponentList()
    {
        base.FeedComponentList();
        
        // One-based index into the color cards, advanced only when a gift box is actually created.
        int itemIndex = 1;
        
        for (int index = m_ComponentList.Count - 1; index >= 0; index--)
        {
            string itemId = m_ComponentList[index].m_ItemId;
            bool temporaryLockedState = RewardManager.IsAchievementComplete(itemId);
            bool isDefaultKey = RewardManager.IsDefaultItem(itemId);
            
            if (!isDefaultKey && !temporaryLockedState && (null != m_ComponentList[index].m_ToBeDisplayed) && !m_ComponentList[index].m_ToBeDisplayed.Equals(LoadedGiftPrefab.name))
            {
                Destroy(m_ComponentList[index].m_ToBeDisplayed);
                // The clone is renamed to the prefab's name, dropping the "(Clone)" suffix Unity
                // adds, and is placed at the item's local origin as its new display.
                GameObject giftPrefab = (GameObject)Instantiate(LoadedGiftPrefab);
                giftPrefab.name = LoadedGiftPrefab.name;
                giftPrefab.transform.parent = m_ComponentList[index].transform;
                giftPrefab.transform.localPosition = Vector3.zero;
                m_ComponentList[index].m_ToBeDisplayed = giftPrefab;
                
                HKGiftBox gift = giftPrefab.GetComponent<HKGiftBox>();
                
                // The key is built from the index, so itemIndex 2 reads the "GiftBoxCard2" entry,
                // which must hold Color values under "Bow", "Box" and "Lines".
                Hashtable cardColors = GiftSetter.GIFT_BOX_COLORS["GiftBoxCard" + itemIndex] as Hashtable;
                GiftSetter.ApplyColor(gift.m_BowAnchor, (Color)cardColors["Bow"]);
                GiftSetter.ApplyColor(gift.m_BoxAnchor, (Color)cardColors["Box"]);
                GiftSetter.ApplyColor(gift.m_Line1,     (Color)cardColors["Lines"]);
                GiftSetter.ApplyColor(gift.m_Line2,     (Color)cardColors["Lines"]);
                
                itemIndex++;
                // With 3 entries in the table the index runs 1, 2, 3; the next step gives 4 % 4 =
                // 0, which is reset to 1, so the colors cycle 1..Count.
                itemIndex %= GiftSetter.GIFT_BOX_COLORS.Count + 1;
                if (itemIndex == 0)
                {
                    itemIndex = 1;
                }
            }
        }
        
        SortComponentList();
    }
	
	protected override void SortComponentList()
	{
		base.SortComponentList();
		
		// List.Sort is unstable, so the order the base sort left survives only where this
		// comparison tells items apart.
		m_ComponentList.Sort(CompareItemsByItemId);
	}
    
    /// <summary>
    /// Returns 0 when either item is null. An item counts as done when its achievement is complete
    /// or it is a default item. Two done items compare by GameObject name. A done item sorts before
    /// a not-done one (-1 or 1). Two not-done items compare equal.
    /// </summary>
    protected virtual int CompareItemsByItemId(ScrollDataItem scrollDataItem1, ScrollDataItem scrollDataItem2)
    {
        int compareResult = 0;
        
        if (scrollDataItem1 != null && scrollDataItem2 != null)
        {
            string itemId1 = scrollDataItem1.m_ItemId;
            string itemId2 = scrollDataItem2.m_ItemId;
            bool itemComplete1 = (RewardManager.IsAchievementComplete(itemId1) || RewardManager.IsDefaultItem(itemId1));
            bool itemComplete2 = (RewardManager.IsAchievementComplete(itemId2) || RewardManager.IsDefaultItem(itemId2));
            bool isAchievement1 = !itemComplete1;
            bool isAchievement2 = !itemComplete2;
            
            if (!isAchievement1 && !isAchievement2)
            {
                compareResult = scrollDataItem1.name.CompareTo(scrollDataItem2.name);
            }
            else if (!isAchievement1 && isAchievement2)
            {
                compareResult = -1;
            }
            else if (isAchievement1 && !isAchievement2)
            {
                compareResult = 1;
            }
        }
        
        return compareResult;
    }
}
