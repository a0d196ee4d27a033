using UnityEngine;

/// <summary>
/// Background recipe step
/// </summary>
public class LunchBoxBackgroundStepView : LunchBoxBackgroundStepView<LunchBoxBackgroundRecipeStep>
{
}

/// <summary>
/// Generic version of the background step
/// </summary>
public class LunchBoxBackgroundStepView<T> : LunchBoxCustomizationStepView<T> where T : LunchBoxBackgroundRecipeStep
{
    // =============================================================================
    // PUBLIC
    // =============================================================================

    protected override void OnStepStarted()
    {
        base.OnStepStarted();

        // Show and open the TrayController
        m_TrayController.OpenTray();

        // Show the navigation buttons
        ShowNextButton();
    }

   


    public override void OnItemTouchTap(ItemContainer itemContainer) 
    {
        base.OnItemTouchTap(itemContainer);

        // Only default or unlocked backgrounds are applied; anything else shows the gift sequence
        // instead.
        bool isAchievementCompleted = RewardManager.IsAchievementComplete(itemContainer.m_ItemId);
        bool isDefaultItem = RewardManager.IsDefaultItem(itemContainer.m_ItemId);

        if (isDefaultItem || isAchievementCompleted)
        {
            CurrentLunchboxManager.BackgroundLayer.SwitchBackground(itemContainer.m_ItemId);
        }
        else
        {
            //Show the modal
            PlayGiftSelectedSequence();
        }
    }
}
