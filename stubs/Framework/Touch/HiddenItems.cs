// Stand-in for the studio framework's HiddenItems: the item ids that the lists never show; none unless added.
using System.Collections.Generic;

public static class HiddenItems
{
    public static readonly List<string> Items = new List<string>();

    public static bool Contains(string itemId)
    {
        return itemId != null && Items.Contains(itemId);
    }
}
