/*
 * Sticker step: starting it opens the tray and subscribes to sticker added and removed events,
 * which track sticker ids in m_ItemsForTelemetry. It also enables sticker touch, sets the sticker
 * clipping alpha to 0.2, and connects the on-stage and item managers to the current lunchbox's tap
 * position, shape collider and scroll controller. Finishing the step unsubscribes, disables
 * sticker touch and sets the alpha back to 0. The subscription in OnStepStarted must be matched by
 * the removal in OnStepFinish.
 */
using UnityEngine;
using ChocolateChip;
using LunchOrMunch;
using System.Collections.Generic;

public class LunchBoxStickerStepView : LunchBoxStickerStepView<LunchBoxStickerRecipeStep> { }

////////////////////////////////////////////////////////////////////////////////////////
// Class:LunchBoxStickerStepView
// Specialises the LunchBoxCustomisationStepView to turn on the stickers after the lunchbox opens
////////////////////////////////////////////////////////////////////////////////////////
public class LunchBoxStickerStepView<T> : LunchBoxCustomizationStepView< T > where T : LunchBoxStickerRecipeStep
{
    [SerializeField]
    private CustomStickerOnStageManager m_StickerOnStageManager;
    [SerializeField]
    private CustomStickerItemManager m_StickerItemManager;

	//////////////////////////////////////////////////////////////////////////////////////////
	// OnStepStarted - called when the lunchbox recipe step has been started and the extended class is finished
	//////////////////////////////////////////////////////////////////////////////////////////
	protected override void OnStepStarted() {
		base.OnStepStarted();

        m_TrayController.OpenTray();
        
        // These handlers are removed in OnStepFinish; starting the step again without finishing it
        // would add them a second time.
        StickerOnStageManager.Instance.m_OnStickerAdded += OnStickerAdded;
        StickerOnStageManager.Instance.m_OnStickerRemoved += OnStickerRemoved;
        // Stickers placed by tapping use the tap position of the current lunchbox shape.
        m_StickerOnStageManager.m_StickerOnStageFromTapPosition = CurrentLunchboxManager.ShapeLayer.LunchboxShape.StickerOnTapPosition;
        CustomStickerOnStageManager.Instance.EnableAllStickersTouch();
        CurrentLunchboxManager.StickerLayer.ChangeStickerClippingAlpha(0.2f);
        // The sticker item manager observes the tray scroll controller, and it takes its collider
        // from the current shape layer.
        m_TrayController.TrayDataController.m_ScrollItemController.RegisterObserver(m_StickerItemManager);
        m_StickerOnStageManager.m_LunchboxManager = CurrentLunchboxManager;
        m_StickerItemManager.m_LunchBoxShapeCollider = CurrentLunchboxManager.ShapeLayer.StickerCollider;

		ShowNextButton();
	}
	
	//////////////////////////////////////////////////////////////////////////////////////////
	// OnStepFinish - called when the lunchbox recipe step has finished and the extended class is finished
	//////////////////////////////////////////////////////////////////////////////////////////
	protected override void OnStepFinish() {
		base.OnStepFinish();
        StickerOnStageManager.Instance.m_OnStickerAdded -= OnStickerAdded;
        StickerOnStageManager.Instance.m_OnStickerRemoved -= OnStickerRemoved;
        CustomStickerOnStageManager.Instance.DisableAllStickersTouch();
        CurrentLunchboxManager.StickerLayer.ChangeStickerClippingAlpha(0.0f);
	}

    private void OnStickerAdded(string item)
    {
        // Placed sticker ids are collected for telemetry; removing a sticker drops its id again.
        m_ItemsForTelemetry.Add(item);
    }

    private void OnStickerRemoved(string item)
    {
        m_ItemsForTelemetry.Remove(item);
    }
}
