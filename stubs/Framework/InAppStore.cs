// Stand-in for the studio framework's InAppStore: there is no store, so nothing is bought and no purchase succeeds; only a test may mark a product bought (SetPurchasedForTest).
using System.Collections.Generic;

public class InAppStore : ManagerSingleton<InAppStore>
{
    public delegate void PurchaseSuccess(string productId);

    // Raised when a product is bought.
    public PurchaseSuccess m_PurchaseSucceeded;

    private readonly HashSet<string> m_PurchasedProducts = new HashSet<string>();

    public bool IsProductUnlocked(string productId)
    {
        return productId != null && m_PurchasedProducts.Contains(productId);
    }

    internal bool HasPurchases
    {
        get { return m_PurchasedProducts.Count > 0; }
    }

    // Outside the game's API, for tests only: marks a product bought, as a real purchase would.
    public void SetPurchasedForTest(string productId)
    {
        if (m_PurchasedProducts.Add(productId) && m_PurchaseSucceeded != null)
        {
            m_PurchaseSucceeded(productId);
        }
    }
}
