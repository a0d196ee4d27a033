// Stand-in for the studio framework's LockableItem: per-item locks. The configuration's "LockedItems" table names each paid item and the product(s) that unlock it; an item it does not name is free.
using System.Collections;

public class LockableItem
{
    private const string LOCKED_ITEMS_KEY = "LockedItems";

    public static bool IsItemUnlocked(string itemId)
    {
        Hashtable lockedItems = ConfigurationManager.Instance.GetObjectValue(LOCKED_ITEMS_KEY) as Hashtable;
        if (itemId == null || lockedItems == null || !lockedItems.ContainsKey(itemId))
        {
            return true;
        }
        object products = lockedItems[itemId];
        IList productList = products as IList;
        if (productList == null)
        {
            return products != null && InAppStore.Instance.IsProductUnlocked(products.ToString());
        }
        foreach (object product in productList)
        {
            if (product != null && InAppStore.Instance.IsProductUnlocked(product.ToString()))
            {
                return true;
            }
        }
        return false;
    }
}
