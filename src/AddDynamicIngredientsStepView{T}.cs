using UnityEngine;
using System.Security;
using System.Collections.Generic;

/// <summary>
/// A recipe step view that allows the user to pick their ingredient independently of Trigger Areas.
/// </summary>
public class AddDynamicIngredientsStepView<T> : AddIngredientsStepView<T>, IBakingTrayListener where T : AddDynamicIngredientsRecipeStep
{
	//-------------------------------------------------------------------------
	public const string		EVENT_ON_ITEM_CHOSEN		= "ON_ITEM_CHOSEN";
	public const string		EVENT_INGREDIENT_SELECTED	= "INGREDIENT_SELECTED";
	public const string		EVENT_INGREDIENT_TAPPED		= "INGREDIENT_TAPPED";
	//-------------------------------------------------------------------------

	//-------------------------------------------------------------------------
	protected IngredientObject		m_SelectedIngredientObject;
	private List<string>			m_HiddenItems = new List<string>();
	
	//-------------------------------------------------------------------------
	#region Tray methods
	//-------------------------------------------------------------------------
	/// <summary>
	/// This method is called each time an item from the tray has been tapped by the player.
	/// </summary>
	/// <param name="itemContainer">Item container.</param>
	public virtual void OnItemTouchTap(ItemContainer itemContainer)
	{
		// Tray picks outside the first-time special order are refused with a denial event, before
		// any ingredient is made or the item is hidden.
		if(!SatisfiesFirstTimeUserExperienceSpecialOrderRequest(itemContainer.m_ItemId)) {
			SendEvent(ADD_ITEM_DENIED_EVENT_NAME);
			return;
		}
		// GenerateIngredient closes the tray and counts the pick, so the prompt is paused after
		// it; a drop resumes it instead.
		GenerateIngredient(new RecipeIngredient(itemContainer.m_ItemId, m_RecipeStep.IngredientQuantity, m_RecipeStep.IngredientType));
		PausePrompt();

		// The id is only stored here; the tray drops it when the ingredient reaches DISPLAYED.
		// Picking the same id twice adds a duplicate entry.
		if(m_RecipeStep.RemoveUsedFromScrollData) {
			m_HiddenItems.Add(itemContainer.m_ItemId);
		}
	}

	/// <summary>
	/// This method is called each time an item from the tray has started being dragged by the player.
	/// </summary>
	/// <param name="itemContainer">Item container.</param>
	public virtual void OnItemTouchDrag(ItemContainer itemContainer)
	{

	}

	/// <summary>
	/// This method is called each time an item from the tray has been dropped by the player.
	/// </summary>
	/// <param name="itemContainer">Item container.</param>
	public virtual void OnItemTouchDrop(ItemContainer itemContainer)
	{
		if(!SatisfiesFirstTimeUserExperienceSpecialOrderRequest(itemContainer.m_ItemId)) {
			SendEvent(ADD_ITEM_DENIED_EVENT_NAME);
			return;
		}
		GenerateIngredient(new RecipeIngredient(itemContainer.m_ItemId, m_RecipeStep.IngredientQuantity, m_RecipeStep.IngredientType));
		ResumePrompt();

		// As with a tap, the hidden list is applied to the scroll data only once the ingredient
		// has been displayed.
		if(m_RecipeStep.RemoveUsedFromScrollData) {
			m_HiddenItems.Add(itemContainer.m_ItemId);
		}
	}
	#endregion
	//-------------------------------------------------------------------------
	
	//-------------------------------------------------------------------------
	#region Virtual methods
	//-------------------------------------------------------------------------
	protected override void OnDestroy()
	{
		base.OnDestroy();
		m_SelectedIngredientObject		= null;
	}

	public override void OnNotify(ISubject subject, object args)
	{
		base.OnNotify(subject, args);

		// Item-state changes arrive from the selected ingredient, which registers this view as an
		// observer when it is generated.
		if(subject is IngredientObject && args is RecipeItem.eItemState)
		{
			switch((RecipeItem.eItemState)args)
			{
			case RecipeItem.eItemState.DISPLAYED:
				OnIngredientDisplayed();
				break;
			case RecipeItem.eItemState.HIDDEN:
				OnIngredientHidden();
				break;
			}
		}
		else if(subject is TappableIngredientObject && args is TappableIngredientObject.eTappableIngredientAction)
		{
			switch((TappableIngredientObject.eTappableIngredientAction)args)
			{
			case TappableIngredientObject.eTappableIngredientAction.Tapped:
				SendEvent(EVENT_INGREDIENT_TAPPED, subject);
				PausePrompt();
				break;
			}
		}
	}

	/// <summary>
	/// Updates the hidden scroll data items.
	/// </summary>
	protected virtual void UpdateHiddenScrollDataItems() {
		BakingTrayDataController trayDataController		= m_TrayController.TrayDataController;
		ScrollItemController scrollItemController		= trayDataController.m_ScrollItemController;
		// The tray must hold BakingInGameScrollData to support hidden items; any other scroll data
		// is logged and left unchanged.
		BakingInGameScrollData scrollData				= scrollItemController.ScrollData as BakingInGameScrollData;
		if(scrollData == null) {
			Debug.LogError("InGameScrollData is null.", gameObject);
			return;
		}
		// The shared list is assigned, not copied, so later picks change the scroll data's list
		// too; feeding and reset rebuild the visible tray from it.
		scrollData.HiddenItems							= m_HiddenItems;
		scrollData.FeedComponentList();
		scrollItemController.ResetScrollController();
	}
	
	/// <summary>
	/// The tray will be loaded on Load() (which is called before OnStart()), so it can be configured in just a few steps.
	/// You want to override this method if you are using something else than a simple tray with static items.
	/// </summary>
	protected override void LoadTray()
	{
		base.LoadTray();

		if(m_TrayController != null) {
			// Tray taps and drops reach OnItemTouchTap and OnItemTouchDrop only after this view is
			// set as the listener.
			m_TrayController.TrayListener		= this;
		}
	}
	
	/// <summary>
	/// Override this to define what happens when the bakingTray appears (ie: animations, etc).
	/// Don't forget to call base.ShowTray() so you first check there is actually a tray to show.
	/// </summary>
	protected virtual void ShowTray()
	{
		// Next is offered when the exact count is open (NumberToAdd of -1) or, without an exact count,
		// the added count already lies within min..max inclusive. With min 1, max 3 and 0 added, it stays hidden.
		if((m_RecipeStep.UseExactNumberOfIngredients && m_RecipeStep.NumberToAdd == -1)
			|| (!m_RecipeStep.UseExactNumberOfIngredients
			&& m_RecipeStep.AddedIngredientsForInstruction.Count <= m_RecipeStep.MaxNumberOfIngredients
			&& m_RecipeStep.AddedIngredientsForInstruction.Count >= m_RecipeStep.MinNumberOfIngredients)) {
			ShowNextButton();
		}

		if(m_TrayController != null) {
			m_TrayController.OpenTray();
		}
		ResumePrompt();
	}

	/// <summary>
	/// Override this to define what happens when the bakingTray hides (ie: animations, etc).
	/// Don't forget to call base.HideTray() so you first check there is actually a tray to hide.
	/// </summary>
	protected virtual void HideTray()
	{
		HideNextButton();
		if(m_TrayController != null) {
			m_TrayController.CloseTray();
		}
		PausePrompt();
	}
	#endregion
	//-------------------------------------------------------------------------
	
	//-------------------------------------------------------------------------
	#region Ingredients methods
	//-------------------------------------------------------------------------
	protected virtual void OnItemGeneration()
	{
		// Only the first anchor of the scene setup is used; a setup with an empty anchor list
		// throws here.
		if(CustomSceneSetup != null) {
			Transform sceneAnchor = CustomSceneSetup.IngredientAnchors[0];
			if(sceneAnchor != null) {
				RegisterRecipeItem(m_SelectedIngredientObject, sceneAnchor.position, sceneAnchor.localScale, !m_DisplayIngredientOnRight, true);
			}
		}
		m_ItemPositionner.DisplaySingleItem(m_SelectedIngredientObject, null);
		// While the ingredient flies to the bowl it is inactive and inactivity prompts are
		// stopped, so it cannot be touched mid-move.
		if(m_SelectedIngredientObject.m_MoveToAnchorOnStart) {
			m_SelectedIngredientObject.IsActive								= false;
			m_SelectedIngredientObject.MoveToAnchorPosition(m_Bowl.m_AddIngredientAnchor);
			m_SelectedIngredientObject.m_OnAnimationOver					+= OnIngredientAnimationOver;
			InactivityManager.Instance.StopAllInactivityObjects();
		}

		// The tray closes and the pick is counted at once, before the move animation ends.
		HideTray();
		AddItem(m_SelectedIngredientObject.ItemID);
		SendEvent(EVENT_INGREDIENT_SELECTED, m_SelectedIngredientObject.IngredientType);
	}
	
	/// <summary>
	/// Generates an ingredient from the GenericPools and associated latter on to the m_SelectedIngredientObject field.
	/// </summary>
	protected virtual void GenerateIngredient(RecipeIngredient recipeIngredient)
	{
		// The object starts inactive and only becomes active in OnIngredientDisplayed, once its
		// DISPLAYED state is reported.
		m_SelectedIngredientObject							= LoadIngredients(recipeIngredient);
		m_SelectedIngredientObject.IsActive					= false;
		// Registration is needed to get DISPLAYED and HIDDEN notifications; UnloadSelectedItem
		// removes it before destroying the object.
		m_SelectedIngredientObject.RegisterObserver(this);
		OnItemGeneration();
	}

	/// <summary>
	/// Unloads the selected item.
	/// </summary>
	protected virtual void UnloadSelectedItem()
	{
		if(m_SelectedIngredientObject != null) {
			m_SelectedIngredientObject.UnregisterObserver(this);
			m_ItemPositionner.UnregisterItem(m_SelectedIngredientObject);
			Destroy(m_SelectedIngredientObject.gameObject);
		}
	}
	#endregion
	//-------------------------------------------------------------------------
	
	//-------------------------------------------------------------------------
	#region Virtual callbacks
	//-------------------------------------------------------------------------
	/// <summary>
	/// Override this method to implement implementation-specific along with the base class' one.
	/// </summary>
	protected override void OnStepStarted()
	{
		base.OnStepStarted();

		// Every started step opens the tray immediately.
		ShowTray();
	}

	protected override void OnIngredientAnimationOver(IngredientObject ingredientObject)
	{
		// Reaching the bowl ends this ingredient's inactivity tracking and hides it, which in turn
		// raises HIDDEN.
		InactivityManager.Instance.RemoveInactivityObject(ingredientObject.gameObject);
		m_ItemPositionner.HideSingleItem(ingredientObject);
	}

	protected override void SetupIngredient(IngredientObject ingredientObject)
	{
		// Each configured ingredient is kept in m_IngredientObjects in addition to being set up
		// for the bowl.
		ingredientObject.SetIngredientParameters(m_Bowl, m_RecipeStep, true);
		m_IngredientObjects.Add(ingredientObject);
	}

	/// <summary>
	/// This method is called each time an ingredient has been displayed.
	/// </summary>
	protected virtual void OnIngredientDisplayed()
	{
		SendEvent(EVENT_ON_ITEM_CHOSEN, m_SelectedIngredientObject);
		InactivityManager.Instance.AddInactivityObject(m_SelectedIngredientObject.gameObject);
		InactivityManager.Instance.StartInactivityObject();
		m_SelectedIngredientObject.IsActive							= true;
		// The tray hides used items only at this point, so a picked item remains visible while its
		// ingredient appears.
		UpdateHiddenScrollDataItems();
	}

	/// <summary>
	/// This method is called each time an ingredient has been hidden.
	/// </summary>
	protected virtual void OnIngredientHidden()
	{
		// The previous ingredient is destroyed before deciding whether to reopen the tray or end
		// the step.
		UnloadSelectedItem();
		// The tray reopens while more may be added: the exact count is open or not yet met, or the
		// count is at least min and strictly below max. With max 3 and 3 added, the step ends.
		if((m_RecipeStep.UseExactNumberOfIngredients && (m_RecipeStep.NumberToAdd == -1 || m_RecipeStep.AddedIngredientsForInstruction.Count < m_RecipeStep.NumberToAdd))
			|| (m_RecipeStep.AddedIngredientsForInstruction.Count < m_RecipeStep.MaxNumberOfIngredients
				&& m_RecipeStep.AddedIngredientsForInstruction.Count >= m_RecipeStep.MinNumberOfIngredients)) {
			ShowTray();
		}
		else if(m_StepState != eStepState.GOING_TO_PREVIOUS || MaxIngredientReached()) {
			OnStepFinish();
		}
	}

	protected virtual bool MaxIngredientReached() {
		int m_CurrentlyAddedIngredients = m_RecipeStep.AddedIngredientsForInstruction.Count;
		// Equality is tested, not >=, so a count past the limit does not count as reached.
		return (m_RecipeStep.UseExactNumberOfIngredients && m_RecipeStep.NumberToAdd == m_CurrentlyAddedIngredients)
			|| (!m_RecipeStep.UseExactNumberOfIngredients && m_CurrentlyAddedIngredients == m_RecipeStep.MaxNumberOfIngredients);
	}
	#endregion
	//-------------------------------------------------------------------------
}
