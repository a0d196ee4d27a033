// Stand-in for the studio framework's SettingsTabView (Common.Obvaren.DragonUnite): the settings tab of the parents' menu. Its restore-purchases button (a UIButton under the tab) asks the store to restore what was bought; there is no store to reach in this build, so the tab is told at once that the internet is not reachable (the message OnInternetNotReachable to the tab's scripts).
using UnityEngine;

namespace Common.Obvaren.DragonUnite
{
    public class SettingsTabView : TabView
    {
        [SerializeField]
        protected UIButton m_RestorePurchasesButton;

        public override void OnNotify(ISubject subject, object args)
        {
            base.OnNotify(subject, args);
            if (m_RestorePurchasesButton != null && m_RestorePurchasesButton.IsFired(subject, args))
            {
                SendMessage("OnInternetNotReachable", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
