/*
 * Subclasses of the FAQ and settings tab views; the settings one adds handlers that show localized
 * message boxes when there is no internet or purchases are restricted.
 */
using UnityEngine;
using Common.Obvaren.DragonUnite;

public class CustomFAQTabView : FAQTabView
{
    /// <summary>
    /// Serialized so a restore button can be assigned in the Inspector.
    /// </summary>
    [SerializeField]
    protected UIButton m_RestoreButton;

    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

    }

}

public class CustomSettingsTabView : SettingsTabView
{
    protected void OnInternetNotReachable()
    {
        GenericFunctions.ShowMessageBox(LocalizationManager.Instance.GetLocalizedString("NO_INTERNET2_POPUP_MSG_2"));
    }

    protected void OnPurchaseRestricted()
    {
        GenericFunctions.ShowMessageBox(LocalizationManager.Instance.GetLocalizedString("STORE_IAP_DISABLED"));
    }
}
