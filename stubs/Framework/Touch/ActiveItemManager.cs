// Stand-in for the studio framework's ActiveItemManager: the items switched off (inactive) in this build, which the lists leave out; none unless listed on it.
using System.Collections.Generic;
using UnityEngine;

public class ActiveItemManager : MonoBehaviour
{
    private static ActiveItemManager s_Instance;

    public List<string> m_InactiveItems = new List<string>();

    public static ActiveItemManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<ActiveItemManager>();
                if (s_Instance == null)
                {
                    s_Instance = new GameObject("ActiveItemManager").AddComponent<ActiveItemManager>();
                }
            }
            return s_Instance;
        }
    }

    public static bool IsInstanceNull
    {
        get { return s_Instance == null; }
    }

    protected void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = this;
        }
    }

    protected void OnDestroy()
    {
        if (s_Instance == this)
        {
            s_Instance = null;
        }
    }

    public bool IsInactive(string itemId)
    {
        return itemId != null && m_InactiveItems.Contains(itemId);
    }
}
