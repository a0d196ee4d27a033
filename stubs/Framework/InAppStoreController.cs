// Stand-in for the studio framework's InAppStoreController: answers from InAppStore (nothing bought unless a test says so).
public class InAppStoreController : ManagerSingleton<InAppStoreController>
{
    public bool HasUserPurchasedProducts()
    {
        return !InAppStore.IsInstanceNull && InAppStore.Instance.HasPurchases;
    }
}
