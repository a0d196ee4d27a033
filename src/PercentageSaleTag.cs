/*
 * On start, shows a sale percentage label only when three things hold: the sale applies in the
 * current country, a localized format exists, and the configured percentage is above zero.
 * Otherwise it shows the store sale label instead.
 */
using UnityEngine;

public class PercentageSaleTag : MonoBehaviour
{
    public BoundedText m_PercentageSaleText;
    public BoundedText m_StoreSaleText;
    public string m_LocalizedPercentageTextKey = "SALE_PERCENTAGE_FORMAT";

    private void Start()
    {
        if (this.m_PercentageSaleText == null)
            return;
        bool showPercentage = false;
        if (SalePopupView.ShowSaleInCurrentCountry())
        {
            string percentageFormat = LocalizationManager.Instance.GetLocalizedString(this.m_LocalizedPercentageTextKey);
            if (!string.IsNullOrEmpty(percentageFormat))
            {
                // A missing setting reads as 0, which keeps the percentage label hidden.
                int percentageOff = ConfigurationManager.Instance.GetIntValue("SalePercentageOff", 0);
                if (percentageOff > 0)
                {
                    showPercentage = true;
                    // The configured number is passed as the format's first argument, so a value
                    // of 30 fills placeholder {0} with 30.
                    this.m_PercentageSaleText.UpdateText(string.Format(percentageFormat, percentageOff));
                }
            }
        }
        this.m_PercentageSaleText.gameObject.SetActive(showPercentage);
        // The store label is optional, and when it is set it is always shown as the opposite of
        // the percentage label.
        if (this.m_StoreSaleText == null)
            return;
        this.m_StoreSaleText.gameObject.SetActive(!showPercentage);
    }
}
