/*
 * On load, this view moves the saved item to the scene setup's anchor and persists it, either as
 * soup color data or through SaveDessertManager. It then registers the other scene items at the
 * main anchor. If all five lunchbox captures exist, it saves them to the gallery. Starting the
 * step calls HideSceneItem, and the step finishes from OnHideCompleted.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Save dessert step view.
/// </summary>
public class SaveDessertStepView : SaveDessertStepView <SaveDessertRecipeStep>
{
	#region Constructor
	public SaveDessertStepView()
	{
		
	}
	#endregion
}

/// <summary>
/// Save dessert step view.
/// </summary>
public class SaveDessertStepView <T> : RecipeStepView <T> where T : SaveDessertRecipeStep {
	private const string SCENE_ITEM_TAG = "SceneItem";
	private const string SAVED_SCENE_ITEM_TAG = "SavedSceneItem";

	#region Fields
	[SerializeField] private Transform m_MainAnchor;

	private RecipeItem m_SavedSceneItem;
	private List<RecipeItem> m_SceneItems = new List <RecipeItem>();
	#endregion

	#region C# Properties
	protected SaveDessertSceneSetup CustomSceneSetup
	{
		get
		{
			return this.SceneSetup as SaveDessertSceneSetup;
		}
	}
	#endregion

	#region Constructor
	public SaveDessertStepView()
	{
		
	}
	#endregion
	
	#region Methods
	protected override void OnStepViewLoaded(Dictionary <string, System.Object> parameters)
	{
		base.OnStepViewLoaded(parameters);

		// Items are looked up by the component IDs that the step tags SceneItem and
		// SavedSceneItem.
		m_SceneItems = RecipeManager.Instance.GetRecipeItems(m_RecipeStep.RetrieveComponentsIDByTag(SCENE_ITEM_TAG));
		m_SavedSceneItem = RecipeManager.Instance.GetRecipeItem(m_RecipeStep.RetrieveComponentIDByTag(SAVED_SCENE_ITEM_TAG));

		if(m_SavedSceneItem != null)
		{
			m_SavedSceneItem.transform.position = CustomSceneSetup.SavedSceneItemAnchor.position;
			// Local scale is reset to one so the item sits at the anchor at unit scale before it
			// is saved.
			m_SavedSceneItem.transform.localScale = Vector3.one;
            
			Sandwich sandwich = m_SavedSceneItem as Sandwich;
			if(null != sandwich)
			{
				// The true argument includes inactive children, so every cocktail pick clipper
				// refreshes its clip positions after the sandwich moves.
				CocktailPickHeightClipper[] pickClipperArray = sandwich.CocktailPicks.GetComponentsInChildren<CocktailPickHeightClipper>(true);
				for(int i = 0; i < pickClipperArray.Length; ++i)
				{
					pickClipperArray[i].UpdateClipPositions();
				}
			}
			
			// The SaveSoupColor flag chooses between storing the soup's color data and saving the
			// whole item object through SaveDessertManager.
			if(m_RecipeStep.SaveSoupColor)
			{
				SaveSoupReconstructionData(m_SavedSceneItem);
			}
			else
			{
				SaveDessertManager.Instance.SaveDessert(0, null, m_SavedSceneItem.gameObject);
			}
		}

		foreach(RecipeItem recipeItem in m_SceneItems)
		{
			if(recipeItem is LunchboxManager)
			{
				// Lunchbox items are offset from the main anchor by a center offset looked up by
				// their lunchbox name; other items sit exactly at the anchor.
				RegisterRecipeItem(recipeItem, m_MainAnchor.position + GameConstants.m_LunchBoxCenterOffsets[((LunchboxManager)recipeItem).ShapeLayer.LunchboxName], m_MainAnchor.localScale, true, true);
			}
			else
			{
				RegisterRecipeItem(recipeItem, m_MainAnchor.position, m_MainAnchor.localScale, true, true);
			}
		}

		// The gallery save runs only when the thumbnail, the surface, both sticker captures and
		// the glitter capture all exist on RecipeManager.
		if(null != RecipeManager.Instance.m_LunchBoxSurfaceThumbnail &&
		   null != RecipeManager.Instance.m_LunchBoxSurface &&
		   null != RecipeManager.Instance.m_LunchBoxSurfaceStickers &&
		   null != RecipeManager.Instance.m_LunchBoxSurfaceThumbnailStickers &&
		   null != RecipeManager.Instance.m_LunchBoxSurfaceGlitter)
		{
			GalleryItemManager.Instance.SaveLunchboxPhotosToGallery(RecipeManager.Instance.m_LunchBoxID, 							// ID
			                                                        RecipeManager.Instance.m_LunchBoxSurfaceThumbnail,	// 	Lunchbox screenshot thumbnail
			                                                        RecipeManager.Instance.m_LunchBoxSurface,			//	Lunchbox screenshot
			                                                        RecipeManager.Instance.m_LunchBoxSurfaceThumbnailStickers, // Thumbnail of the lunchbox with stickers (all items)
			                                                        RecipeManager.Instance.m_LunchBoxSurfaceStickers, 								// texture of just the stickers!
			                                                        RecipeManager.Instance.m_LunchBoxSurfaceGlitter);	
		}
	}

	protected override void OnHideCompleted () {
		// Finishing waits until hiding completes and calls the base OnStepFinish directly.
		base.OnStepFinish();
	}

	protected override void OnStepStarted()
	{
		// Replaces the base start behavior without calling it, asking the item positioner to apply
		// the step change.
		HideSceneItem();
	}

	private void SaveSoupReconstructionData(RecipeItem recipeItem)
	{
		ThermosBowl bowl = ((ThermosBowl)recipeItem);
		if(bowl != null)
		{
			Color averageColor = bowl.GetAverageTint();
			// Stores the bowl's average tint as its ToString text and its thermos ID under two
			// fixed save keys.
			SaveManager.Instance.Save("SoupSavedColor", averageColor.ToString());
			SaveManager.Instance.Save("SoupSavedThermos", bowl.ThermosID);
		}
	}

	private void HideSceneItem()
	{
		m_ItemPositionner.OnStepChange(true);
	}
	#endregion
}
