// Stand-in for the studio framework's LockedMenuItems: a lock marker on a main-menu item, shown while its store product is not bought.
using UnityEngine;

public class LockedMenuItems : MonoBehaviour
{
    public string m_ProductId;

    public void InitializeLock()
    {
        gameObject.SetActive(!InAppStore.Instance.IsProductUnlocked(m_ProductId));
    }
}
