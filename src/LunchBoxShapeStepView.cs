/*
 * Shape step: starting it opens the tray and, when a recipe is loaded, sends start telemetry split
 * by whether the user has purchased products, then starts a timer. After the base opening
 * sequence, the drawing and background layers swap depths when the background should sit behind
 * the drawing. Tapping a default or achievement-complete shape switches the lunchbox shape and
 * shows the next button; any other shape plays the gift sequence.
 */
using UnityEngine;
using ChocolateChip;

public class LunchBoxShapeStepView : LunchBoxShapeStepView<LunchBoxShapeRecipeStep> {}

public class LunchBoxShapeStepView<T> : LunchBoxCustomizationStepView< T > where T : LunchBoxShapeRecipeStep
{
	protected override void OnStepStarted() {
		base.OnStepStarted();
		
		m_TrayController.OpenTray();

		Recipe recipe = RecipeManager.Instance.Recipe;

		if (recipe != null)
		{
			// All telemetry is skipped when no recipe is loaded.
			Telemetry.LunchboxStarted(recipe.RecipeName);
			
			if(InAppStoreController.Instance.HasUserPurchasedProducts()) {            
	            Telemetry.LunchboxPaidStarted(recipe.RecipeName);
	        } else {
	            Telemetry.LunchboxTrialStarted(recipe.RecipeName);
	        }

			Telemetry.LunchboxStartTimer(recipe.RecipeName);
		}
	}
	
	protected override void StartOpeningSequence() {
		base.StartOpeningSequence();
		// If the background is not meant to be on top of the drawing -- put the background behind it
		if(RecipeManager.Instance.LunchBoxBackgroundOnTopOfDrawing == false && null != CurrentLunchboxManager) {
			// Swap Z locations
			float z = CurrentLunchboxManager.DrawingLayer.transform.localPosition.z;
			// The swap runs after the base call has fetched the manager. For example, drawing at z
			// 1 and background at z 2 become drawing at 2 and background at 1.
			CurrentLunchboxManager.DrawingLayer.transform.localPosition = new Vector3(CurrentLunchboxManager.DrawingLayer.transform.localPosition.x, CurrentLunchboxManager.DrawingLayer.transform.localPosition.y, CurrentLunchboxManager.BackgroundLayer.transform.localPosition.z);
			CurrentLunchboxManager.BackgroundLayer.transform.localPosition = new Vector3(CurrentLunchboxManager.BackgroundLayer.transform.localPosition.x, CurrentLunchboxManager.BackgroundLayer.transform.localPosition.y, z);
		}
	}
		
	public override void OnItemTouchTap( ItemContainer itemContainer )
	{
		base.OnItemTouchTap( itemContainer );

        bool isAchievementShape = RewardManager.IsAchievementComplete(itemContainer.m_ItemId);
        bool isDefaultShape = RewardManager.IsDefaultItem(itemContainer.m_ItemId);
        if (isDefaultShape || isAchievementShape)
        {
            // The tapped id is used directly as the shape name.
            CurrentLunchboxManager.ShapeLayer.SwitchLunchboxShape(itemContainer.m_ItemId);
            ShowNextButton();
        }
        else
        {
            PlayGiftSelectedSequence();
        }
	}
}
