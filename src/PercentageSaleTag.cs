using UnityEngine;

public class PercentageSaleTag : MonoBehaviour
{
    public BoundedText m_PercentageSaleText;
    public BoundedText m_StoreSaleText;
    public string m_LocalizedPercentageTextKey = "SALE_PERCENTAGE_FORMAT";

    private void Start()
    {
        // Without the percentage text there is nothing to show, so the store text is also left
        // untouched.
        if (!((Object)this.m_PercentageSaleText != (Object)null))
            return;
        bool flag = false;
        if (SalePopupView.ShowSaleInCurrentCountry())
        {
            string str = LocalizationManager.Instance.GetLocalizedString(this.m_LocalizedPercentageTextKey);
            if (!string.IsNullOrEmpty(str))
            {
                // A percentage of zero or below, or a missing setting (default 0), hides the
                // percentage tag.
                int intValue = ConfigurationManager.Instance.GetIntValue("SalePercentageOff", 0);
                if (intValue > 0)
                {
                    flag = true;
                    // The key's format string takes the percentage as argument 0, e.g. 25.
                    this.m_PercentageSaleText.UpdateText(string.Format(str, intValue));
                }
            }
        }
        ((Component)this.m_PercentageSaleText).gameObject.SetActive(flag);
        // The store sale text shows exactly when the percentage tag is hidden.
        if (!((Object)this.m_StoreSaleText != (Object)null))
            return;
        ((Component)this.m_StoreSaleText).gameObject.SetActive(!flag);
    }
}
