using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Dynamic order item category, contains a sprite collection of items for dynamic orders.
/// </summary>	
public class DynamicOrderItemCategory
{
    //==============================
    // CONST
    //==============================
    /// <summary>
    /// Path for the item category icon sprite collections.
    /// </summary>
    private const string SPRITE_COLLECTION_RESOURCES_PATH = "SpriteCollections/Tray/Icons/";

    //==============================
    // MEMBERS
    //==============================
    /// <summary>
    /// Path for the items sprite collection.
    /// </summary>
    protected string m_IconPath;

    /// <summary>
    /// The store item name.
    /// </summary>
    protected string m_Name;

    /// <summary>
    /// The list of possible orders, derived from the sprite collection for the category.
    /// </summary>
    protected List<DynamicOrderItem> m_Items = new List<DynamicOrderItem>();

    /// <summary>
    /// A copy of the m_Items list. The orders are removed from this list as they are created.
    /// When the list becomes empty, the list is refilled from m_Items.
    /// </summary>
    protected List<DynamicOrderItem> m_UsableItems = new List<DynamicOrderItem>();

    /// <summary>
    /// An optional field to flag if this item has no non-used variant.
    /// </summary>
    protected bool m_IsUnique;

    /// <summary>
    /// The order item type is used to find different items from one category, for example a sandwich recipe may require
    /// cheese and meat, we don't want to request two types of meat. The category is cheese, meat. Then we search for
    /// all possible orders under the category, and randomly select an item.
    /// </summary>
    protected string m_Category;

    /// <summary>
    /// Flag to set the icons as greyscale in rewards screens.
    /// </summary>
    protected bool m_IsIconGreyScale;

    /// <summary>
    /// Flag the category as needing to be forced to level 1 (Items not in level 2+ rewards).
    /// </summary>
    protected bool m_ForcedLevel1;

    //==============================
    // METHODS - PUBLIC
    //==============================

    /// <summary>
    /// Public methods to create our dynamic order item category.
    /// </summary>
    public DynamicOrderItemCategory(  string iconPath
        , string name
        , bool isUnique
        , string category
        , List<string> ignoredItems
        , bool isIconGreyScale = false
        , bool forceLevel1 = false)
    {
        //Grab all items in the item category folder
        BudgeSpriteAtlasData spriteCollection = Resources.Load(SPRITE_COLLECTION_RESOURCES_PATH + iconPath, typeof(BudgeSpriteAtlasData)) as BudgeSpriteAtlasData;
        // A missing sprite collection leaves the category with no items, so GetRandomItem will
        // return null for it.
        if (spriteCollection != null)
        {
            // Items come from the sprite names, so renaming a sprite renames the order item and
            // its lock lookup.
            foreach (SpriteData sprite in spriteCollection.SpriteDataList)
            {
                var itemName = sprite.name;
                // Items that are inactive or listed under Ignore are never added, so they can
                // never be requested or counted as locked.
                if( !ActiveItemManager.Instance.IsInactive(itemName)
                    && !ignoredItems.Contains(itemName))
                {
                    // The lock state is read once here and only changes again through
                    // UpdateLockInfo.
                    bool isLocked = !LockableItem.IsItemUnlocked(itemName);
                    m_Items.Add(new DynamicOrderItem(itemName, isLocked));
                }
            }
        }

        //Set our variables
        m_IconPath = iconPath;
        m_Name = name;
        m_IsUnique = isUnique;
        m_Category = category;
        m_IsIconGreyScale = isIconGreyScale;
        m_ForcedLevel1 = forceLevel1;
    }

    public string Name
    {
        get
        {
            return m_Name;
        }
    }

    public string IconPath
    {
        get
        {
            return m_IconPath;
        }
    }

    public bool IsUnique
    {
        get
        {
            return m_IsUnique;
        }
    }

    public int LockedItemCount
    {
        get
        {
            // This counts over m_Items, not m_UsableItems, so items already handed out still
            // count.
            return m_Items.Where(dynamicOrderItem => dynamicOrderItem.IsItemLocked).Count();
        }
    }

    public int UnlockedItemCount
    {
        get
        {
            return m_Items.Where(dynamicOrderItem => !dynamicOrderItem.IsItemLocked).Count();
        }
    }

    public string Category
        {
        get
        {
            return m_Category;
        }
	}

    public bool IsGreyScale
    {
        get
        {
            return m_IsIconGreyScale;
        }
    }

    public bool ForcedLevel1
    {
        get
        {
            return m_ForcedLevel1;
        }
    }

    /// <summary>
    /// Update the lock status of all our items. We can unlock and lock items since we need
    /// to determine if the orders use another item, which we can't guarantee will be unlocked.
    /// So we need a way to reset item lock state.
    /// </summary>
    public void UpdateLockInfo()
    {
        // This is called after a purchase so that locked picks reflect newly unlocked items.
        m_Items.ForEach((item) => item.UpdateLockedStatus());
    }

    /// <summary>
    /// Helper method to resolve our request for a locked item, we'll try our best to get a locked item,
    /// but settle for an unlocked item if we have to, since the user doesn't
    /// know what they are requesting anyway.
    /// </summary>
    /// <remarks>
	/// If we don't want a locked item, we just do a purely random search for our order item, nothing special.
	/// </remarks>
    public DynamicOrderItem GetRandomItem(bool lockedItem)
    {
        // Refill only when the pool is empty; picks prefer m_UsableItems, which is trimmed
        // after each pick.
        if(m_UsableItems.Count == 0)
        {
            m_UsableItems.AddRange(m_Items);
        }

        DynamicOrderItem retVal = null;

        //An item preferably locked incase we need it
        if(lockedItem)
        { 
            // GetLockedItem returns null when every item is unlocked, which drops through to the
            // unlocked search.
            retVal = GetLockedItem();
        }

        //Fall back to an item that's already unlocked since we're not using this item
        if (retVal == null)
        {
            // This also stays null when there are no items at all, so callers must handle a null
            // result.
            retVal = GetUnlockedItem();
        }

        // Removing null, or an item that was already removed, leaves the list unchanged.
        m_UsableItems.Remove(retVal);

        return retVal; 
    }

    /// <summary>
    /// Helper method to get a locked item
    /// </summary>
    public DynamicOrderItem GetLockedItem()
    {
        // Random.Range with int arguments excludes the maximum, so every index from 0 to Count - 1
        // can be chosen.
        List<DynamicOrderItem> lockedItems = m_UsableItems.Where(dynamicOrderItem => dynamicOrderItem.IsItemLocked).ToList();
        if(lockedItems.Count == 0)
        {
            lockedItems = m_Items.Where(dynamicOrderItem => dynamicOrderItem.IsItemLocked).ToList();
        }
        if(lockedItems.Count > 0)
        {
            return lockedItems[UnityEngine.Random.Range(0, lockedItems.Count)];
        }

        return null;
    }

    /// <summary>
    /// Helper method to get an unlocked item.
    /// </summary>
    public DynamicOrderItem GetUnlockedItem()
    {
        // This is the same selection as GetLockedItem with the filter inverted.
        List<DynamicOrderItem> unlockedItems = m_UsableItems.Where(dynamicOrderItem => !dynamicOrderItem.IsItemLocked).ToList();
        if(unlockedItems.Count == 0)
        {
            unlockedItems = m_Items.Where(dynamicOrderItem => !dynamicOrderItem.IsItemLocked).ToList();
        }
        if(unlockedItems.Count > 0)
        {
            return unlockedItems[UnityEngine.Random.Range(0, unlockedItems.Count)];
        }
        
        return null;
    }
}
