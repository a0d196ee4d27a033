/*
 * Re-sorts the list the base class fills so that items that cannot be used come first. An item
 * counts as usable when its product is unlocked or it has saved trials left. Among usable items,
 * free packs come before paid ones. Items with the same standing are ordered by GameObject name.
 */
using UnityEngine;

public class CafeteriaScrollData : LockedScrollData
{
    public override void FeedComponentList()
    {
        base.FeedComponentList();
        m_ComponentList.Sort(CompareItemsByLockedAndTrial);
    }

    /// <summary>
    /// Returns a negative value to place item1 earlier. If either item is null it returns 0, so the
    /// pair is treated as equal.
    /// </summary>
    protected static int CompareItemsByLockedAndTrial(ScrollDataItem scrollDataItem1, ScrollDataItem scrollDataItem2)
    {
        int returnVal = 0;

        if (scrollDataItem1 != null && scrollDataItem2 != null)
        {
            string itemName1 = scrollDataItem1.m_ItemId;
            string itemName2 = scrollDataItem2.m_ItemId;
            string productId1 = GenericFunctions.MapRecipeNameToProductId(itemName1);
            string productId2 = GenericFunctions.MapRecipeNameToProductId(itemName2);
            // The trial count is read from saved data under a key for each recipe, falling back to
            // the configured default when nothing is saved. Any count above zero makes the item
            // count as unlocked.
            int trialTimes1 = SaveManager.Instance.Load(GenericFunctions.MapRecipeNameToTrialKey(itemName1), ConfigurationManager.Instance.GetIntValue(GameConstants.RECIPE_TRIAL_KEY, 0));
            int trialTimes2 = SaveManager.Instance.Load(GenericFunctions.MapRecipeNameToTrialKey(itemName2), ConfigurationManager.Instance.GetIntValue(GameConstants.RECIPE_TRIAL_KEY, 0));
            bool unlocked1  = InAppStore.Instance.IsProductUnlocked( productId1 ) || trialTimes1 > 0 ;
            bool unlocked2  = InAppStore.Instance.IsProductUnlocked( productId2 ) || trialTimes2 > 0 ;
            bool pack1Free  = GenericFunctions.IsPackFree(productId1);
            bool pack2Free  = GenericFunctions.IsPackFree(productId2);

            // Sort the first item after the second when only it is unlocked.
            if ((unlocked1 && !unlocked2) || (unlocked1 && pack2Free && !pack1Free))
            {
                returnVal = 1;
            }
            // Sort the first item before the second when only the second is unlocked.
            else if ((!unlocked1 && unlocked2) || (unlocked2 && pack1Free && !pack2Free))
            {
                returnVal = -1;
            }
            // Sort them alphabetically if they both have the same lock state.
            else
            {
                // Ties use the GameObject name, not m_ItemId: "Apple" against "Bread" gives a
                // negative value, so Apple sorts first.
                returnVal = scrollDataItem1.name.CompareTo(scrollDataItem2.name);
            }
        }

        return returnVal;
    }
}
