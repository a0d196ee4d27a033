/*
 * Lets the player pick a thermos from a tray before transferring soup. LoadTray registers this
 * view as the tray listener. OnStepStarted finds the transfer bowl by its "BowlFrom" tag, opens
 * the tray, disables the bowl's collider and stops its hint. Tapping or dropping an item selects
 * it: the item is highlighted, the SideSoupCup thermos sprite is swapped, and the added items are
 * replaced. The hint and collider are then set from the first time experience request. The tray
 * closes once the bowl reports READY_TO_POUR.
 */
using UnityEngine;
using System.Security;

/// <summary>
/// Used for soup in the first time user experience.
/// 
/// View for tray and bowl in infinite mode
/// </summary>
public class ThermosSelectionBowlTransferStepView : ThermosSelectionBowlTransferStepView<ThermosSelectionBowlTransferRecipeStep>
{
}

public class ThermosSelectionBowlTransferStepView<T> : BowlTransferStepView<T>, IBakingTrayListener
    where T : ThermosSelectionBowlTransferRecipeStep
{
    private const string BLENDER_BOWL_TAG = "BowlFrom";
    protected RecipeItem m_TransferItem; 
    private HintAnimation m_HintAnimation;
    
    protected override void LoadTray()
    {
        base.LoadTray();
        if (m_TrayController != null)
        {
            m_TrayController.TrayListener = this;
        }
    }
    
    protected override void OnStepStarted()
    {
        // m_TransferItem is looked up before base.OnStepStarted runs.
        m_TransferItem = RecipeManager.Instance.GetRecipeItem(RecipeManager.Instance.GetCurrentRecipeStep().RetrieveComponentIDByTag(BLENDER_BOWL_TAG));
        base.OnStepStarted();
		m_TrayController.OpenTray();
        ActivateCollider(false);
        // The hint comes from the transfer item's BowlTransferController, so that component must
        // be on the item.
        m_HintAnimation = m_TransferItem.GetComponent<BowlTransferController>().m_HintAnimation;
        TurnOnHintAnimation(false);
    }
	
	protected override void HandleBowlTransferEvent(BowlTransferController.eBowlObjectEvent bowlTransferEvent)
	{
		base.HandleBowlTransferEvent(bowlTransferEvent);
		if (bowlTransferEvent.Equals(BowlTransferController.eBowlObjectEvent.READY_TO_POUR))
		{
			m_TrayController.CloseTray();
		}
	}
    
    private void ActivateCollider(bool active = true)
    {
        if (m_TransferItem != null)
        {
            BoxCollider boxCollider = m_TransferItem.GetComponent<BoxCollider>();
            if (boxCollider != null)
            {
                boxCollider.enabled = active;
            }
        }
    }
    
    private void SelectItem(ItemContainer itemContainer)
    {
        m_TrayController.TrayDataController.HighlightItem(itemContainer.m_ItemId);
        (RecipeManager.Instance.BowlsInRecipe["SideSoupCup"] as ThermosBowl).SwitchSprite(itemContainer.m_ItemId);
        
        ClearAddedItems();
        AddItem(itemContainer.m_ItemId);
        
        // Outside the first time experience the hint always plays. Inside it, the hint plays only
        // if the item meets the special request. The collider follows the request check alone, so
        // the bowl can be dragged only after a matching pick.
        TurnOnHintAnimation(!RecipeManager.Instance.Recipe.IsFirstTimeUserExperience || SatisfiesFirstTimeUserExperienceSpecialOrderRequest(itemContainer.m_ItemId));
        ActivateCollider(SatisfiesFirstTimeUserExperienceSpecialOrderRequest(itemContainer.m_ItemId));
    }
    
    public void OnItemTouchTap(ItemContainer itemContainer)
    {
        SelectItem(itemContainer);
    }
    
    /// <summary>
    /// Dragging selects nothing; only tap and drop call SelectItem.
    /// </summary>
    public void OnItemTouchDrag(ItemContainer itemContainer)
    {
    }
    
    public void OnItemTouchDrop(ItemContainer itemContainer)
    {
        SelectItem(itemContainer);
    }
    
    private void TurnOnHintAnimation(bool active = true)
    {
        if (m_HintAnimation != null)
        {
            if (active)
            {
                m_HintAnimation.StartAnimation();
            }
            else
            {
                m_HintAnimation.StopAnimation();
            }
        }
    }
}
