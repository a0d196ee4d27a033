// Stand-in for the studio framework's ActiveItemManager: the items switched off (inactive) in this build, which the lists leave out; none unless listed on it.
using System.Collections.Generic;
using UnityEngine;

public class ActiveItemManager : ManagerSingleton<ActiveItemManager>
{
    public List<string> m_InactiveItems = new List<string>();

    public bool IsInactive(string itemId)
    {
        return itemId != null && m_InactiveItems.Contains(itemId);
    }
}
