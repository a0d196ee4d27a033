// Stand-in for the studio framework's SalePopupView: the store's sale popup; no sale runs in this build (no store, no country) unless a test says one does (SetSaleForTest).
public class SalePopupView : View
{
    private static bool s_SaleForTest;

    public static bool ShowSaleInCurrentCountry()
    {
        return s_SaleForTest;
    }

    // Outside the game's API, for tests only: whether a sale runs in the player's country.
    public static void SetSaleForTest(bool sale)
    {
        s_SaleForTest = sale;
    }
}
