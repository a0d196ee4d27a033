/*
 * Drawing step: starting it disables the drawing and glitter canvases, opens the tray, shows the
 * next button and resets both canvas tints to white. Tapping a default or achievement-complete
 * color selects it on the drawing layer and enables drawing. Tapping any other color plays the
 * gift sequence. Finishing the step disables both canvases again.
 */
using UnityEngine;
using ChocolateChip;

public class LunchBoxDrawingStepView : LunchBoxDrawingStepView<LunchBoxDrawingRecipeStep> {}

public class LunchBoxDrawingStepView<T> : LunchBoxCustomizationStepView< T > where T : LunchBoxDrawingRecipeStep
{
	protected override void OnStepStarted() {
		base.OnStepStarted();

		// Drawing stays off until a usable color is tapped.
		EnableDrawing(false);
		m_TrayController.OpenTray();
		ShowNextButton();

        // make drawing layer back to normal default
        CurrentLunchboxManager.DrawingLayer.DrawingCanvas.m_Renderer.material.color = Color.white;
        CurrentLunchboxManager.DrawingLayer.GlitterMaskCanvas.m_Renderer.material.color = Color.white;
	}
	
	protected override void OnStepFinish() {
		base.OnStepFinish();
		CurrentLunchboxManager.DrawingLayer.DrawingCanvas.IsEnabled = false;
		CurrentLunchboxManager.DrawingLayer.GlitterMaskCanvas.IsEnabled = false;
	}

    private void EnableDrawing(bool enable = true)
    {
        CurrentLunchboxManager.DrawingLayer.DrawingCanvas.IsEnabled = enable;
        CurrentLunchboxManager.DrawingLayer.GlitterMaskCanvas.IsEnabled = enable;
    }

    public override void OnItemTouchTap( ItemContainer itemContainer )
	{
		base.OnItemTouchTap( itemContainer );
        bool isAchievementColor = RewardManager.IsAchievementComplete(itemContainer.m_ItemId);
        bool isDefaultColor = RewardManager.IsDefaultItem(itemContainer.m_ItemId);
        if (isDefaultColor || isAchievementColor)
        {
            // The color is applied only when the tapped item's scroll data is a
            // ColorScrollDataItem; otherwise the tap does nothing more.
            ColorScrollDataItem colorItemData = itemContainer.ScrollDataItem as ColorScrollDataItem;
            if (colorItemData != null)
            {
                CurrentLunchboxManager.DrawingLayer.OnColourSelected(colorItemData, false, true);
                EnableDrawing(true);
            }
        }
        else
        {
            PlayGiftSelectedSequence();
        }
	}
}
