using System.Collections.Generic;

/// <summary>
/// A tray whose items settle in its centre. On opening it can centre the item a request of the
/// current special order asks for (m_SnapToChallengeItem), or else snap the selected item to the
/// centre unless m_NoSnapOnTrayOpen is set.
/// </summary>
public class CenteredTrayController : BakingTrayController
{
    public bool m_NoSnapOnTrayOpen = true;

    public bool m_SnapToChallengeItem = false;

    public override void OpenTray()
    {
        bool wasClosed = TrayState == eTrayState.CLOSED || TrayState == eTrayState.CLOSING;
        base.OpenTray();
        if (!wasClosed)
        {
            return;
        }

        string itemId = null;
        if (m_SnapToChallengeItem)
        {
            itemId = GetChallengeItemId();
        }
        if (itemId == null && !m_NoSnapOnTrayOpen && m_TrayDataController != null && m_TrayDataController.m_ScrollItemController != null)
        {
            ScrollDataItem selected = m_TrayDataController.m_ScrollItemController.GetSelectedComponent();
            itemId = selected != null ? selected.m_ItemId : null;
        }
        if (itemId != null)
        {
            ScrollToItem(itemId);
        }
    }

    /// <summary>
    /// The first item of the shown list that a request of the current special order, not yet
    /// met, asks for; null when there is none.
    /// </summary>
    protected string GetChallengeItemId()
    {
        if (RecipeManager.Instance.Recipe == null || RecipeManager.Instance.Recipe.CurrentSpecialOrder == null)
        {
            return null;
        }

        IList<SpecialOrderRequest> requests = RecipeManager.Instance.Recipe.CurrentSpecialOrder.Requests;
        if (requests == null)
        {
            return null;
        }
        foreach (SpecialOrderRequest request in requests)
        {
            if (!request.IsAccomplished && GetScrollDataItem(request.RequestValue) != null)
            {
                return request.RequestValue;
            }
        }
        return null;
    }
}
