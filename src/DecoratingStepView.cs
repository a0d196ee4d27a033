using UnityEngine;
using System.Collections.Generic;
using TelraTia.Extensions;

/// <summary>
/// This RecipeStepView lets players add decorative items to a DecoratingObject.
/// 
/// MANDATORY: add the DecoratingObject reference, and set its active state to false on load of the activity
/// </summary>
public class DecoratingStepView : DecoratingStepView<DecoratingRecipeStep>
{
}

public class DecoratingStepView<T> : RecipeStepView<T>, IBakingTrayListener where T : DecoratingRecipeStep
{
	/// <summary>
	/// So that a player cannot build a cake too big for its container, the number of decorative
	/// items allowed is capped by default, depending on hardware capabilities.
	/// </summary>
	public const int MAX_DECORATIVE_ITEM_LOW_END = 15;
	/// <summary>
	/// Low-end devices get 15 decorations, others 25; set in SetMaxSticker when the view loads.
	/// </summary>
	public const int MAX_DECORATIVE_ITEM = 25;

	public const string EVENT_MAX_ITEMS_HIT = "MAX_ITEMS_HIT";
	public const string EVENT_STICKER_ADDED = "STICKER_ADDED";

	protected const string ITEM_TAG = "DecoratingObject";
	protected const string ADDING = "ADDING";
	protected const string DECORATE = "DECORATE";

	public enum eDecoratingStepPrompts
	{
		ADDING,
		DECORATE,
	}

	//stickers are dropped into this  object but anchoring does not involve this object.
	protected Transform m_DessertStickerContainer;
	protected RecipeItem m_DecoratingTarget;
	
	private Transform m_DefaultAnchor;
	
	protected Vector3 m_CurrentItemContainerLossyScale = Vector3.zero;

	protected DecoratingSceneSetup CustomSceneSetup
	{
		get {return SceneSetup as DecoratingSceneSetup;}
	}
	
	protected override void LoadSceneSetups()
	{
		base.LoadSceneSetups();
		
		CustomSceneSetup.InitScale();
	}

	public override void OnNotify(ISubject subject, object args)
	{
		base.OnNotify(subject, args);
		
		if(CustomSceneSetup != null)
		{
			if(subject == CustomSceneSetup.m_OnStageManager)
			{
				// Enum args are sticker-limit events; a string arg is treated as the id of a
				// sticker just added.
				if(args is StickerOnStageManager.eStickerOnStageEvents)
				{
					switch((StickerOnStageManager.eStickerOnStageEvents)args)
					{
						case StickerOnStageManager.eStickerOnStageEvents.StickerLimitHit:
						SendEvent(EVENT_MAX_ITEMS_HIT, null);
						break;
					}
				}
				else if(args is string)
				{
					SendEvent(EVENT_STICKER_ADDED, (string)args);
				}
			}
		}
	}

	/// <summary>
	/// extension point called after the step has started
	/// </summary>
	protected override void OnStepStarted()
	{	
		base.OnStepStarted();
		m_DefaultAnchor = GetDefaultAnchor();

		m_TrayController.OpenTray();
		
		// Decorating objects are static and therefore, there is no need for the dessert anchor
		m_DessertStickerContainer = m_DecoratingTarget.DecorativeAnchor.transform;
		
		if(CustomSceneSetup != null)
		{
			StickerOnStageManager manager = CustomSceneSetup.m_OnStageManager;
			if(manager != null)
			{
				//both run at the start of the activity
				TransferStickers(m_DessertStickerContainer, manager.transform, true);

				//register to know when stickers are off stage.
				manager.m_OnStickerRemoved += OnStickerRemoved;
			}
		}

		//Show the next button if greater than the minimum number of decorative items are on stage
		UpdateNextButtonVisibility();
		
		// Scales are pushed only when the singleton is the decorating subclass; -1 means unset.
		if(StickerOnStageManager.Instance != null && StickerOnStageManager.Instance is DecoratingStickerOnStageManager)
		{
			((StickerOnStageManager.Instance as DecoratingStickerOnStageManager)).StickerStartScale = m_RecipeStep.StickerStartScale;
			((StickerOnStageManager.Instance as DecoratingStickerOnStageManager)).StickerMaxScale = m_RecipeStep.StickerMaxScale;
		}
		
		// The tray's scroll collider counts as a deletion area, so dropping a sticker back on the
		// tray removes it.
		StickerGameManager.Instance.m_DeletionAreaColliders.Add(m_TrayController.TrayDataController.m_ScrollTouchController.GetComponent<BoxCollider>());
		ResumePrompt();
	}
	
	/// <summary>
	/// Reset this instance.
	/// 
	/// Runs after deserialization so that all topping are already added to the DecoratingObject, we need to delete
	/// them since they are "static" element into decorating recipe. This is done by default behaviour of "add topping" view, since it does
	/// not take into account deserialized topping as initial toppings
	/// </summary>
	protected override void Reset()
	{
		base.Reset();
		
		if(m_DecoratingTarget == null)
		{
			// The target may not be set yet when Reset runs before OnStepViewLoaded, so it is
			// looked up from the current step.
			m_DecoratingTarget = RecipeManager.Instance.GetRecipeItem(RecipeManager.Instance.GetCurrentRecipeStep().RetrieveComponentIDByTag(ITEM_TAG));
		}
		
		if(m_DecoratingTarget != null)
		{
			m_DessertStickerContainer = m_DecoratingTarget.DecorativeAnchor.transform;
			DroppedItem[] allStickers = m_DecoratingTarget.DecorativeAnchor.transform.GetComponentsInChildren<DroppedItem>();
			foreach(DroppedItem item in allStickers)
			{
				// Only stickers whose first child is on this step's decorative layer are
				// destroyed; other decoration types stay.
				if(item.transform.GetChild(0).gameObject.layer == LayerMask.NameToLayer(m_RecipeStep.DecorativeType))
				{
					// DestroyImmediate removes them in this frame, so a later search of the anchor
					// cannot find them again.
					DestroyImmediate(item.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Extension point called after the new step was requested
	/// </summary>
	protected override void OnStepChanged()
	{	
		base.OnStepChanged();

		if(CustomSceneSetup != null)
		{
			// Leaving the step returns the stickers to the dessert and turns dragging off, the
			// reverse of the transfer and the registration on start.
			TransferStickers(CustomSceneSetup.m_OnStageManager.transform, m_DessertStickerContainer, false);
			CustomSceneSetup.m_OnStageManager.StickersOnStage.Clear();
			CustomSceneSetup.m_OnStageManager.m_OnStickerRemoved -= OnStickerRemoved;
		}
	}
	

    /// <summary>
    /// Raises the step view loaded event.
    /// from base
    /// </summary>
    protected override void OnStepViewLoaded(Dictionary<string, object> parameters)
    {
		base.OnStepViewLoaded(parameters);
		
		m_DecoratingTarget = RecipeManager.Instance.GetRecipeItem(RecipeManager.Instance.GetCurrentRecipeStep().RetrieveComponentIDByTag(ITEM_TAG));

		// Register the target dessert model and its anchor
		if(CustomSceneSetup != null)
		{
			if(m_DecoratingTarget != null)
			{
				RegisterRecipeItem(m_DecoratingTarget, CustomSceneSetup.m_DessertAnchor.position, CustomSceneSetup.m_DessertAnchor.localScale, true, true);
			}
			
			//This allows the designer to place the default anchor.
			if(CustomSceneSetup.m_DefaultStickerPosition != null)
			{
				StickerOnStageManager.Instance.m_StickerOnStageFromTapPosition = CustomSceneSetup.m_DefaultStickerPosition;
			}
			
			if(CustomSceneSetup.m_OnStageManager != null)
			{
				CustomSceneSetup.m_OnStageManager.RegisterObserver(this);
			}
		}
		
		m_RecipeStep.CurrentPromptKey = ADDING;
		
		SetMaxSticker();
    }

	/// <summary>
	/// Extension point to alter the static tray parameters before tray is actually loaded
	/// </summary>
	protected override void LoadTray()
	{
		base.LoadTray();
		
		// Add listener for Tray events
		if(m_TrayController != null)
		{
			m_TrayController.TrayListener = this;
		}

		// Place tab buttons at the correct spot in the scene
		PlaceButtons();
	}
	
	#region TRAY event callback
	// TRAY events (see IBakingTrayListener)
	public virtual void OnItemTouchTap(ItemContainer itemContainer)
	{
		if(CustomSceneSetup != null)
		{
			StickerOnStageManager stickerManager = CustomSceneSetup.m_OnStageManager;
			
			if(null != stickerManager)
			{
				if(stickerManager.CanAddStickers())
				{
					if(m_DefaultAnchor != null)
					{
						stickerManager.m_StickerOnStageFromTapPosition = m_DefaultAnchor;
					}
					
					stickerManager.AddStickerFromTap(itemContainer);
				}
			}
		}
		
		// The item is counted as added even if the manager refused it because the limit was hit.
		OnDecoratingItemAdded(itemContainer);
		
		m_RecipeStep.CurrentPromptKey = DECORATE;
		ResumePrompt();
	}

	public virtual void OnItemTouchDrag(ItemContainer itemContainer)
	{
		// Adjust scale of dragged object
		if(CustomSceneSetup != null)
		{
			StickerOnStageManager stickerManager = CustomSceneSetup.m_OnStageManager;
			
			if(stickerManager != null)
			{
				// Set the new scale
				Vector3 newScale = new Vector3(stickerManager.StickerCanvasScale.x, stickerManager.StickerCanvasScale.y, itemContainer.Item.transform.lossyScale.z);
				
				// Drag scale wins over start scale; with neither set the canvas scale is used,
				// keeping the item's own z.
				if(m_RecipeStep.StickerDragScale != -1)
				{
					newScale = new Vector3(m_RecipeStep.StickerDragScale, m_RecipeStep.StickerDragScale, m_RecipeStep.StickerDragScale);
				}
				else if(m_RecipeStep.StickerStartScale != -1)
				{
					newScale = new Vector3(m_RecipeStep.StickerStartScale, m_RecipeStep.StickerStartScale, m_RecipeStep.StickerStartScale);
				}
				
				// Set the sticker to the correct lossy scale
				itemContainer.Item.transform.SetLossyScale(newScale);
			}
		}
		
		PausePrompt();
	}

	public virtual void OnItemTouchDrop(ItemContainer itemContainer)
	{
		if(CustomSceneSetup != null)
		{
			StickerOnStageManager stickerManager = CustomSceneSetup.m_OnStageManager;
			
			if(null != stickerManager)
			{
				if(stickerManager.CanAddStickers())
				{
					stickerManager.AddStickerDragged(itemContainer);
				}
			}
		}
		
		m_RecipeStep.CurrentPromptKey = DECORATE;
		ResumePrompt();
		
		// This is a bit hacky, but use the added topping event
		OnDecoratingItemAdded(itemContainer);
	}
	#endregion
	
	#region protected methods
	/// <summary>
	/// Raises the topping added event.
	/// </summary>
	/// <param name='itemContainer'>
	/// Item container.
	/// </param>
	protected virtual void OnDecoratingItemAdded(ItemContainer itemContainer)
	{
		string itemID = itemContainer.ScrollDataItem.m_ItemId;
		AddItem(itemID, 1f);

		UpdateNextButtonVisibility();
	}
	
	protected virtual void PlaceButtons()
	{		
		if(m_TrayController.TabButtons != null)
		{
			if(CustomSceneSetup != null)
			{
				m_TrayController.TabButtons.transform.parent = CustomSceneSetup.m_ButtonAnchor;
			}
			m_TrayController.TabButtons.transform.localPosition = Vector3.zero;
		}
	}
	
	/// <summary>
	/// Transfers decorative from source to destination.  This method is used to
	/// remove and replace decoratives from the DecoratingObject when the object
	/// is switched on and off stage.
	/// </summary>
	/// <param name='source'>
	/// Source.
	/// </param>
	/// <param name='destination'>
	/// Destination.
	/// </param>
	/// <param name='enableDragging'>
	/// Enable dragging.
	/// </param>
	protected virtual void TransferStickers(Transform source, Transform destination, bool enableDragging)
	{
		DroppedItem[] allStickers = source.GetComponentsInChildren<DroppedItem>();
		for(int i = 0; i < allStickers.Length; i++)
		{
			// Only the first child's layer is checked, so every DroppedItem must have at least one
			// child.
			if(allStickers[i].transform.GetChild(0).gameObject.layer == LayerMask.NameToLayer(m_RecipeStep.DecorativeType))
			{
				//store the lossyscale since this will be lost as we switch transform parents
				Vector3 lossyScale = allStickers[i].transform.lossyScale;
				
				//transfer stickers to dessert
				allStickers[i].transform.parent = destination;
				
				//apply the lossyScale
				//EVO-1439 : dirty workaround for possible "1E+17" scales ...
				allStickers[i].transform.SetLossyScale(lossyScale);
				
				//add sticker to list of dropped stickers on the stage
				if(enableDragging && CustomSceneSetup != null)
				{
					StickerOnStageManager manager = CustomSceneSetup.m_OnStageManager;
					if(manager != null)
					{
						// Inserting at Count appends, keeping stage order the same as the order
						// found in the hierarchy.
						manager.StickersOnStage.Insert(manager.StickersOnStage.Count, allStickers[i].gameObject);
					}
				}
				
				TransformableController transform = allStickers[i].gameObject.GetComponentInChildren<TransformableController>();
				if(transform != null)
				{
					transform.ClearTouches();
					// Clearing touches first stops a touch in progress from carrying over after
					// dragging is switched.
					transform.m_IsEnabled = enableDragging;
				}
			}
		}
	}
	
	/// <summary>
	/// Callback for when a sticker is removed. When a sticker is removed,
	/// update stats on what sticker was removed, and show the next button if
	/// the minimum number of stickers have returned on stage.
	/// </summary>
	/// <param name='itemID'>
	/// Item ID.
	/// </param>
	protected virtual void OnStickerRemoved(string itemID)
	{
		//Show the next button if greater than the minimum number of decorative items are on stage
		UpdateNextButtonVisibility();
		
		RemoveItem(itemID, 1f);
	}
	
	/// <summary>
	/// Ensure that the maximum number of stickers that can be stored on stage are set so it doesn't crash the container.
	/// </summary>
	protected virtual void SetMaxSticker()
	{
		if(CustomSceneSetup != null)
		{
			if(HardwareManager.Instance.IsLowEndDevice())
			{
				CustomSceneSetup.m_OnStageManager.m_MaxNbSticker = MAX_DECORATIVE_ITEM_LOW_END;
			}
			else
			{
				CustomSceneSetup.m_OnStageManager.m_MaxNbSticker = MAX_DECORATIVE_ITEM;
			}
		}
	}
	
	/// <summary>
	/// Gets the collider assigned to the Bounds Type found at BOUNDING_OBJECT_TAG.
	/// </summary>
	/// <returns>
	/// The bounds collider.
	/// </returns>
	private PolygonCollider2D GetBoundsCollider()
	{
		GameObject boundsObj = GameObject.Find(m_RecipeStep.BoundingObject);
		if(boundsObj != null)
		{
			return boundsObj.GetComponentInChildren<PolygonCollider2D>();
		}
		
		return null;
	}
	
	/// <summary>
	/// Gets the default anchor assigned to the Default Anchor Type found at DEFAULT_ANCHOR_TAG.
	/// </summary>
	/// <returns>
	/// The default anchor.
	/// </returns>
	private Transform GetDefaultAnchor()
	{
		if(!string.IsNullOrEmpty(m_RecipeStep.DefaultAnchor))
		{
			GameObject anchorObj = GameObject.Find(m_RecipeStep.DefaultAnchor);
			if(anchorObj != null)
			{
				return anchorObj.transform;
			}
		}
		
		return null;
	}
	
	private void UpdateNextButtonVisibility()
	{
		if(CustomSceneSetup != null)
		{
			//Show the next button if greater than the minimum number of decorative items are on stage
			StickerOnStageManager manager = CustomSceneSetup.m_OnStageManager;
			if(manager != null)
			{
				// With the minimum at 0, Next is always shown.
				if(manager.StickersOnStage.Count >= m_RecipeStep.MinRequiredDecorations)
				{
					ShowNextButton();
				}
				else
				{
					HideNextButton();
				}
			}
		}
	}
	#endregion
}
