// Stand-in for the studio framework's SalePopupView: the store's sale popup; no sale runs in this build (no store, no country).
public class SalePopupView : View
{
    public static bool ShowSaleInCurrentCountry()
    {
        return false;
    }
}
