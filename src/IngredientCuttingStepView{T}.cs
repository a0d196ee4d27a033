/*
 * Runs a cutting recipe step as a state machine. The player picks an ingredient from the tray, and
 * it is loaded as a slicing sequence on the cutting board and cut with the chosen tool. The result
 * is then either dropped into the bowl or added directly, and the loop repeats until the maximum
 * count is reached. UpdateToNextState chooses the next state and OnStateChanged starts the
 * matching action. Transitions are driven by tray taps and drops, appliance setup, animation
 * callbacks and the notifications that OnNotify receives from the board, sequence, bowl and
 * droppable. m_HiddenItems carries the last chosen ingredient to the tray when it reopens.
 */
using System.Collections.Generic;
using UnityEngine;

public class IngredientCuttingStepView<T> : RecipeStepView<T>, IBakingTrayListener where T : IngredientCuttingRecipeStep
{
	public enum eCuttingIngredientState
	{
		NONE,
		CHOOSING_INGREDIENT,
		TRANSITION_TO_CUTTING,
		CUTTABLE_GOING_OUT,
		CUTTING,
		MOVE_TOOL_TO_ANCHOR,
		DROPPING,
		SLIDING,
		EXIT
	}

	public enum eCuttingIngredientPrompts
	{
		CHOOSE,
		SLICE
	}

	protected const string CUTTABLE_PATH = "IngredientObject/Cuttable";

	protected const float WAITING_TIME_AFTER_CUTTING = 0.5f;

	public const string EVENT_ON_ITEM_ADDED = "ON_ITEM_ADDED";

	public const string EVENT_ON_SLICING = "ON_SLICING";

	public const string EVENT_INGREDIENT_SELECTED = "INGREDIENT_SELECTED";

	public const string EVENT_DROP_FRUIT = "FRUIT_DROPPED";

	private const string TELEMETRY_INGREDIENT_SELECTED = "INGREDIENT_SELECTED_";

	private const string TELEMETRY_INGREDIENT_CUT_COMPLETED = "INGREDIENT_CUT_COMPLETED_";

	protected const string CHOOSE = "CHOOSE";

	protected const string SLICE = "SLICE";

	protected CuttingTool m_CuttingTool;

	protected RecipeItem m_CuttingBoard;

	protected SlicingSequence m_CuttingSequence;

	protected Bowl m_Bowl;

	protected DroppableIngredient m_DroppableIngredient;

	/// <summary>
	/// OnStepStarted sets this directly; every other change goes through UpdateToNextState.
	/// </summary>
	protected eCuttingIngredientState m_CurrentState;

	protected InterpolationAnimation m_CurrentAnimation;

	/// <summary>
	/// Item id of the ingredient being cut; it is used for events, for loading the droppable and by
	/// AddIngredient.
	/// </summary>
	protected string m_CurrentIngredient = string.Empty;

	[SerializeField]
	protected bool m_HideTrayOnCuttableSelected = true;

	/// <summary>
	/// Ingredient ids that the tray hides when it reopens; it holds at most the one id chosen last,
	/// and only when the step removes used items.
	/// </summary>
	private List<string> m_HiddenItems = new List<string>();

	protected IngredientCuttingSceneSetup CustomSceneSetup
	{
		get
		{
			// Null when SceneSetup is not an IngredientCuttingSceneSetup.
			return SceneSetup as IngredientCuttingSceneSetup;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		m_CuttingTool = null;
		m_CuttingBoard = null;
		m_CuttingSequence = null;
		if (m_Bowl != null)
		{
			m_Bowl.UnregisterObserver(this);
			m_Bowl = null;
		}
		if (m_CurrentAnimation != null)
		{
			// The completion callback is cleared before stopping, so the animation cannot call
			// OnToolBackToAnchor on this view afterwards.
			m_CurrentAnimation.m_InterpolationCompleteDelegate = null;
			m_CurrentAnimation.StopAnimation(true);
			m_CurrentAnimation = null;
		}
		m_DroppableIngredient = null;
	}

	public virtual void OnItemTouchTap(ItemContainer itemContainer)
	{
		// An ingredient that fails the first-time special order is rejected with a denial event,
		// and nothing is created.
		if (!SatisfiesFirstTimeUserExperienceSpecialOrderRequest(itemContainer.m_ItemId))
		{
			SendEvent(ADD_ITEM_DENIED_EVENT_NAME, null);
			return;
		}
		CreateCuttableIngredient(itemContainer.m_ItemId);
		// Unlike the drop path, a tap also pauses the prompt.
		PausePrompt();
		if (m_RecipeStep.RemoveUsedFromScrollData)
		{
			// Clearing before adding keeps only the newest choice, so only one item is hidden at a
			// time.
			m_HiddenItems.Clear();
			m_HiddenItems.Add(itemContainer.m_ItemId);
		}
	}

	public virtual void OnItemTouchDrag(ItemContainer itemContainer)
	{
	}

	public virtual void OnItemTouchDrop(ItemContainer itemContainer)
	{
		if (!SatisfiesFirstTimeUserExperienceSpecialOrderRequest(itemContainer.m_ItemId))
		{
			SendEvent(ADD_ITEM_DENIED_EVENT_NAME, null);
			return;
		}
		CreateCuttableIngredient(itemContainer.m_ItemId);
		if (m_RecipeStep.RemoveUsedFromScrollData)
		{
			m_HiddenItems.Clear();
			m_HiddenItems.Add(itemContainer.m_ItemId);
		}
	}

	public override void LoadStep()
	{
		base.LoadStep();
		if (m_RecipeStep != null)
		{
			// The bowl is found by the current step's bowl key; with no match, m_Bowl stays null
			// and the no-bowl path is used later (the ingredient is added directly and nothing is
			// dropped).
			if (RecipeManager.Instance.BowlsInRecipe.Count > 0 && RecipeManager.Instance.BowlsInRecipe.ContainsKey(RecipeManager.Instance.GetCurrentRecipeStep().RecipeStepBowl(string.Empty)))
			{
				m_Bowl = RecipeManager.Instance.BowlsInRecipe[RecipeManager.Instance.GetCurrentRecipeStep().RecipeStepBowl(string.Empty)] as Bowl;
			}
			if (m_Bowl != null)
			{
				m_Bowl.RegisterObserver(this);
				// The bowl starts hidden and is shown only when the cuttables go out.
				m_ItemPositionner.HideSingleItem(m_Bowl, null);
			}
			if (CustomSceneSetup != null)
			{
				m_CuttingBoard = CustomSceneSetup.m_CuttingBoard;
			}
		}
	}

	public override void OnNotify(ISubject subject, object args)
	{
		base.OnNotify(subject, args);
		// Board changes are ignored until an ingredient has been added. After that, DISPLAYED
		// moves TRANSITION_TO_CUTTING on to CHOOSING_INGREDIENT, and HIDDEN removes the cut
		// ingredient.
		if (subject is RecipeItem && (RecipeItem)subject == m_CuttingBoard && m_RecipeStep.AddedIngredients.Count > 0)
		{
			if (args is RecipeItem.eItemState)
			{
				switch ((RecipeItem.eItemState)args)
				{
				case RecipeItem.eItemState.DISPLAYED:
					UpdateToNextState();
					break;
				case RecipeItem.eItemState.HIDDEN:
					OnCuttingBoardHidden();
					break;
				}
			}
		}
		else if (subject is SlicingSequence && args is SlicingSequence.eSlicingEvent)
		{
			if ((SlicingSequence.eSlicingEvent)args == SlicingSequence.eSlicingEvent.SEQUENCE_FINISHED)
			{
				UpdateToNextState();
			}
		}
		else if (subject is Bowl && args is RecipeItem.eItemState)
		{
			// The bowl advances the state only while the cuttables are going out, which starts the
			// drop.
			if ((RecipeItem.eItemState)args == RecipeItem.eItemState.DISPLAYED && m_CurrentState == eCuttingIngredientState.CUTTABLE_GOING_OUT)
			{
				OnBowlDisplayed();
			}
		}
		else if (subject is DroppableIngredient)
		{
			// Any notification from the droppable counts as the drop being complete.
			OnDropCompleted();
		}
		else if (subject is CuttingTool && args is CuttingTool.eCuttingEvents && (CuttingTool.eCuttingEvents)args == CuttingTool.eCuttingEvents.ToolTouchBegan)
		{
			OnToolTouchBegan();
		}
	}

	protected override bool HasCompletedSpecialOrderRequest()
	{
		IngredientCuttingRecipeStep ingredientCuttingRecipeStep = (IngredientCuttingRecipeStep)m_RecipeStep;
		if (ingredientCuttingRecipeStep == null)
		{
			return true;
		}
		// The result is true when there is no step or no request; otherwise every requested id
		// must be a key in the step's added ingredients. Example: a request for two ids where only
		// the first was added returns false.
		List<string> specialOrderRequestValues = GetSpecialOrderRequestValues();
		if (specialOrderRequestValues == null || specialOrderRequestValues.Count == 0)
		{
			return true;
		}
		foreach (string item in specialOrderRequestValues)
		{
			if (!ingredientCuttingRecipeStep.AddedIngredients.ContainsKey(item))
			{
				return false;
			}
		}
		return true;
	}

	protected virtual void UpdateHiddenScrollDataItems()
	{
		BakingTrayDataController trayDataController = m_TrayController.TrayDataController;
		ScrollItemController scrollItemController = trayDataController.m_ScrollItemController;
		BakingInGameScrollData bakingInGameScrollData = scrollItemController.ScrollData as BakingInGameScrollData;
		if (bakingInGameScrollData == null)
		{
			Debug.LogError("InGameScrollData is null.", base.gameObject);
			return;
		}
		// The tray's hidden list is set to this view's list, then the component list is rebuilt
		// and the scroll reset so the change shows.
		bakingInGameScrollData.HiddenItems = m_HiddenItems;
		bakingInGameScrollData.FeedComponentList();
		scrollItemController.ResetScrollController();
	}

	protected virtual void UpdateToNextState()
	{
		// Typical loop with a bowl and WillDrop: CHOOSING_INGREDIENT, CUTTING,
		// MOVE_TOOL_TO_ANCHOR, CUTTABLE_GOING_OUT, DROPPING, TRANSITION_TO_CUTTING, then back to
		// CHOOSING_INGREDIENT.
		eCuttingIngredientState previousState = m_CurrentState;
		switch (m_CurrentState)
		{
		case eCuttingIngredientState.NONE:
			m_CurrentState = eCuttingIngredientState.TRANSITION_TO_CUTTING;
			break;
		case eCuttingIngredientState.CHOOSING_INGREDIENT:
			m_CurrentState = eCuttingIngredientState.CUTTING;
			break;
		case eCuttingIngredientState.TRANSITION_TO_CUTTING:
			m_CurrentState = eCuttingIngredientState.CHOOSING_INGREDIENT;
			break;
		case eCuttingIngredientState.CUTTING:
			m_CurrentState = eCuttingIngredientState.MOVE_TOOL_TO_ANCHOR;
			break;
		case eCuttingIngredientState.MOVE_TOOL_TO_ANCHOR:
			if (m_RecipeStep.WillDrop)
			{
				m_CurrentState = eCuttingIngredientState.CUTTABLE_GOING_OUT;
				break;
			}
			if (m_RecipeStep.WillSlide)
			{
				m_CurrentState = eCuttingIngredientState.SLIDING;
				break;
			}
			// Without dropping or sliding, the ingredient is counted here, before the board
			// leaves, so MaxIngredientReached already includes it in CUTTABLE_GOING_OUT.
			AddIngredient();
			m_CurrentState = eCuttingIngredientState.CUTTABLE_GOING_OUT;
			break;
		case eCuttingIngredientState.CUTTABLE_GOING_OUT:
			if (m_Bowl != null)
			{
				m_CurrentState = eCuttingIngredientState.DROPPING;
				break;
			}
			// Without a bowl, reaching the maximum ends the step here. The state stays
			// CUTTABLE_GOING_OUT, so OnStateChanged is not called.
			if (!MaxIngredientReached())
			{
				m_CurrentState = eCuttingIngredientState.TRANSITION_TO_CUTTING;
				break;
			}
			m_ItemPositionner.UnregisterItem(m_CuttingBoard);
			OnStepFinish();
			break;
		case eCuttingIngredientState.DROPPING:
			m_CurrentState = eCuttingIngredientState.TRANSITION_TO_CUTTING;
			break;
		case eCuttingIngredientState.SLIDING:
			m_CurrentState = eCuttingIngredientState.TRANSITION_TO_CUTTING;
			break;
		}
		if (previousState != m_CurrentState)
		{
			OnStateChanged(previousState);
		}
	}

	protected virtual void OnStateChanged(eCuttingIngredientState previousState)
	{
		// NONE and EXIT start no action.
		switch (m_CurrentState)
		{
		case eCuttingIngredientState.CHOOSING_INGREDIENT:
			StartChooseIngredientSequence();
			break;
		case eCuttingIngredientState.TRANSITION_TO_CUTTING:
			TransitionToCutting();
			break;
		case eCuttingIngredientState.CUTTING:
			StartCuttingSequence();
			break;
		case eCuttingIngredientState.MOVE_TOOL_TO_ANCHOR:
			MoveToolBackToAnchor();
			break;
		case eCuttingIngredientState.CUTTABLE_GOING_OUT:
			CuttablesGoingOut();
			break;
		case eCuttingIngredientState.DROPPING:
			DropIngredientIntoBowl();
			break;
		case eCuttingIngredientState.SLIDING:
			SlideIngredient();
			break;
		}
	}

	protected override void StartOpeningSequence()
	{
		if (CustomSceneSetup != null)
		{
			RegisterRecipeItem(m_CuttingBoard, CustomSceneSetup.m_CuttingBoardAnchor.position, CustomSceneSetup.m_CuttingBoardAnchor.localScale, false, true);
		}
		// Observing the board lets its show and hide notifications drive the loop through
		// OnNotify.
		m_CuttingBoard.RegisterObserver(this);
		base.StartOpeningSequence();
		if (CustomSceneSetup != null && m_Bowl != null)
		{
			RegisterRecipeItem(m_Bowl, CustomSceneSetup.m_BowlAnchor.position, CustomSceneSetup.m_BowlAnchor.localScale, true, true);
		}
	}

	protected override void OnViewOpened()
	{
		// Cleared before the base call; the appliance is loaded from OnIngredientCreated once an
		// ingredient is chosen.
		m_LoadApplianceOnViewOpened = false;
		base.OnViewOpened();
	}

	protected override void OnStepStarted()
	{
		base.OnStepStarted();
		// The state is set directly because UpdateToNextState would move NONE to
		// TRANSITION_TO_CUTTING instead.
		m_CurrentState = eCuttingIngredientState.CHOOSING_INGREDIENT;
		OnStateChanged(eCuttingIngredientState.NONE);
	}

	protected override void LoadTray()
	{
		base.LoadTray();
		if (m_TrayController != null)
		{
			// Registers this view, an IBakingTrayListener, to receive the tray's tap and drop
			// callbacks.
			m_TrayController.TrayListener = this;
		}
	}

	protected virtual void CreateCuttableIngredient(string ingredient)
	{
		m_CurrentIngredient = ingredient;
		SendEvent("INGREDIENT_SELECTED", m_CurrentIngredient);
		m_CuttingSequence = LoadCuttableIngredient(ingredient);
		if (CustomSceneSetup != null)
		{
			m_CuttingSequence.transform.parent = CustomSceneSetup.m_IngredientAnchor;
		}
		// The local position is the parent's origin plus the prefab's own offset.
		m_CuttingSequence.transform.localPosition = Vector3.zero + m_CuttingSequence.m_PositionOffset;
		OnIngredientCreated();
	}

	protected virtual void OnIngredientCreated()
	{
		HideNextButton();
		if (m_TrayController != null && m_HideTrayOnCuttableSelected)
		{
			m_TrayController.CloseTray();
		}
		// For the first ingredient there is no tool yet. The player picks among several
		// appliances, or the single one is loaded, and InitAppliance then advances the state. With
		// zero appliances the state does not advance.
		if (m_CuttingTool == null)
		{
			if (m_RecipeStep.Appliances.Count >= 2)
			{
				LoadApplianceMenu();
			}
			else if (m_RecipeStep.Appliances.Count == 1)
			{
				InitAppliance(LoadApplianceTool(m_RecipeStep.Appliances[0]));
			}
		}
		else
		{
			UpdateToNextState();
		}
	}

	protected virtual void OnDropCompleted()
	{
		if (m_DroppableIngredient != null)
		{
			m_DroppableIngredient.UnregisterObserver(this);
		}
		// After a drop, either the next cycle starts or the step finishes when the maximum is
		// reached.
		if (!MaxIngredientReached())
		{
			UpdateToNextState();
		}
		else
		{
			OnStepFinish();
		}
	}

	protected virtual void TransitionToCutting()
	{
		HideNextButton();
		if (m_TrayController != null && m_HideTrayOnCuttableSelected)
		{
			m_TrayController.CloseTray();
		}
		if (m_Bowl != null)
		{
			m_ItemPositionner.HideSingleItem(m_Bowl, null);
		}
		m_ItemPositionner.DisplaySingleItem(m_CuttingBoard, null);
	}

	protected virtual void CuttablesGoingOut()
	{
		m_CuttingTool.EnableAppliance(false);
		HideApplianceSelectionButton();
		if (m_Bowl != null)
		{
			m_ItemPositionner.DisplaySingleItem(m_Bowl, null);
		}
		m_ItemPositionner.HideSingleItem(m_CuttingBoard, null);
	}

	protected override void InitAppliance(ApplianceTool appliance)
	{
		m_CurrentApplianceTool = appliance;
		// A non-cutting appliance is stored as the current tool but not placed; the state still
		// advances.
		if (appliance != null && appliance is CuttingTool)
		{
			m_CuttingTool = appliance as CuttingTool;
			if (CustomSceneSetup != null)
			{
				m_CuttingTool.transform.parent = CustomSceneSetup.m_ToolAnchor;
			}
			m_CuttingTool.transform.localPosition = Vector3.zero;
			// The tool stays untouchable until slicing enables it.
			m_CuttingTool.m_TouchableObject.IsActive = false;
			InitializeApplianceToolSelectionButton(appliance);
		}
		if (BakingPausePanelController.Instance.IsHidden())
		{
			BakingPausePanelController.Instance.Show();
		}
		// Moves CHOOSING_INGREDIENT on to CUTTING once the tool is ready.
		UpdateToNextState();
	}

	protected override void ReplaceAppliance(ApplianceTool appliance)
	{
		base.ReplaceAppliance(appliance);
		Transform toolAnchor = CustomSceneSetup.m_ToolAnchor;
		Vector3 localPosition = Vector3.zero;
		bool isActive = false;
		// The new tool inherits the old one's parent, local position and active flag; without a
		// previous tool, it goes inactive to the tool anchor's origin.
		if (m_CuttingTool != null)
		{
			toolAnchor = m_CuttingTool.transform.parent;
			localPosition = m_CuttingTool.transform.localPosition;
			isActive = m_CuttingTool.m_TouchableObject.IsActive;
			Object.Destroy(m_CuttingTool.gameObject);
		}
		if (appliance != null && appliance is CuttingTool)
		{
			m_CuttingTool = appliance as CuttingTool;
			m_CuttingTool.transform.parent = toolAnchor;
			m_CuttingTool.transform.localPosition = localPosition;
			m_CuttingTool.m_TouchableObject.IsActive = isActive;
		}
		// Restarts slicing so the sequence uses the new tool; this returns early if no ingredient
		// is loaded.
		StartCuttingSequence();
	}

	protected virtual SlicingSequence LoadCuttableIngredient(string ingredient)
	{
		return RecipeAssetsLoader.LoadAssetItem<SlicingSequence>(ingredient, "IngredientObject/Cuttable");
	}

	protected virtual DroppableIngredient LoadDroppable(string ingredient)
	{
		return RecipeAssetsLoader.LoadAssetItem<DroppableIngredient>(ingredient, m_RecipeStep.DroppablePath);
	}

	protected virtual void StartCuttingSequence()
	{
		if (m_CuttingSequence == null)
		{
			return;
		}
		PausePrompt();
		SendEvent("ON_SLICING", m_CurrentIngredient);
		if (m_CuttingTool != null)
		{
			m_CuttingTool.gameObject.SetActive(true);
			m_CuttingTool.RegisterObserver(this);
			m_CuttingSequence.RegisterObserver(this);
			m_CuttingSequence.SetTool(m_CuttingTool);
			// Resets the current slice section each time cutting starts, including after a tool
			// swap.
			m_CuttingSequence.CurrentSliceSection.Reset();
		}
		m_RecipeStep.CurrentPromptKey = "SLICE";
		ResumePrompt();
	}

	protected virtual void MoveToolBackToAnchor()
	{
		if (CustomSceneSetup != null)
		{
			Transform toolAnchor = CustomSceneSetup.m_ToolAnchor;
			if (toolAnchor != null)
			{
				// Moves the tool back to the anchor's world position in 0.5 s, keeping its
				// rotation and scale. OnToolBackToAnchor then reparents it and advances the state.
				m_CurrentAnimation = InterpolationAnimation.InterpolateObject(m_CuttingTool.gameObject, toolAnchor.position, m_CuttingTool.transform.eulerAngles, m_CuttingTool.transform.localScale, 0.5f, InterpolationAnimation.EaseInOutType.Quad, OnToolBackToAnchor, true);
			}
		}
		// World space is used because the target is a world position.
		m_CurrentAnimation._IsLocal = false;
		m_CurrentAnimation.StartAnimation();
	}

	protected virtual void OnToolBackToAnchor(GameObject cuttingTool)
	{
		if (CustomSceneSetup != null)
		{
			m_CuttingTool.transform.parent = CustomSceneSetup.m_ToolAnchor;
		}
		UpdateToNextState();
	}

	protected virtual void DropIngredientIntoBowl()
	{
		// Any previous droppable is destroyed before the ingredient is recorded and a new drop is
		// spawned.
		if (m_DroppableIngredient != null)
		{
			Object.Destroy(m_DroppableIngredient.gameObject);
			m_DroppableIngredient = null;
		}
		AddIngredient();
		if (string.IsNullOrEmpty(m_CurrentIngredient))
		{
			return;
		}
		SendEvent("FRUIT_DROPPED", null);
		m_DroppableIngredient = LoadDroppable(m_CurrentIngredient);
		m_DroppableIngredient.transform.parent = base.transform;
		// Spawned at the bowl content's x, at a y equal to the camera's orthographic size, and in
		// the bowl's z plane.
		m_DroppableIngredient.transform.position = new Vector3(m_Bowl.BowlContentController.CurrentBowlContent.transform.position.x, CameraManager.Instance.MainCamera.orthographicSize, m_Bowl.transform.position.z);
		m_DroppableIngredient.Init(m_Bowl.BowlContentController.GetBottomPosition(), m_Bowl.BowlContentController.GetBowlMinWidth());
		m_DroppableIngredient.RegisterObserver(this);
		m_DroppableIngredient.StartDropping();
	}

	protected virtual void AddIngredient()
	{
		// Records one unit in the recipe, in the bowl if there is one, and in the step's added
		// ingredients. MaxIngredientReached and HasCompletedSpecialOrderRequest read the step's
		// added ingredients.
		RecipeManager.Instance.AddIngredientToRecipe(m_CurrentIngredient, 1f, BakingEnums.eIngredientUnit.UNIT);
		if (m_Bowl != null)
		{
			m_Bowl.AddIngredient(m_CurrentIngredient, 1f, false);
		}
		m_RecipeStep.AddIngredientsForStep(m_CurrentIngredient, 1f, BakingEnums.eIngredientUnit.UNIT);
		if (m_RecipeStep.AddIngredientsToStep)
		{
			AddItem(m_CurrentIngredient, 1f);
		}
	}

	protected void SlideIngredient()
	{
	}

	protected virtual void StartChooseIngredientSequence()
	{
		if (m_TrayController != null)
		{
			UpdateHiddenScrollDataItems();
			m_TrayController.OpenTray();
		}
		if (m_RecipeStep.AddedIngredients.Count > 0)
		{
			SendEvent("ON_ITEM_ADDED", null);
			// Next is offered only when the count can vary (min below max) or there is no maximum
			// (-1).
			if (m_RecipeStep.MinNbIngredientsToAdd < m_RecipeStep.MaxNbIngredientsToAdd || m_RecipeStep.MaxNbIngredientsToAdd == -1)
			{
				ShowNextButton();
			}
		}
		else
		{
			HideNextButton();
		}
		m_RecipeStep.CurrentPromptKey = "CHOOSE";
		ResumePrompt();
		ShowApplianceSelectionButton();
	}

	protected virtual void OnBowlDisplayed()
	{
		UpdateToNextState();
	}

	protected virtual void OnCuttingBoardHidden()
	{
		// Removes the cut ingredient once the board has left.
		if (m_CuttingSequence != null)
		{
			m_CuttingSequence.UnregisterObserver(this);
			Object.DestroyImmediate(m_CuttingSequence.gameObject);
			m_CuttingSequence = null;
		}
		// Without a bowl, the board hiding is what advances out of CUTTABLE_GOING_OUT; with a
		// bowl, the bowl being displayed does that.
		if (m_Bowl == null && m_StepState == eStepState.PLAYING)
		{
			UpdateToNextState();
		}
	}

	protected virtual bool MaxIngredientReached()
	{
		int addedCount = 0;
		// Quantities are summed after truncation to int, and a maximum of -1 means there is no
		// limit. Example: two entries of 1 with a maximum of 3 gives 2 >= 3, which is false, so
		// another ingredient is chosen.
		foreach (RecipeIngredient ingredient in m_RecipeStep.AddedIngredients.Values)
		{
			addedCount += (int)ingredient.Quantity;
		}
		return m_RecipeStep.MaxNbIngredientsToAdd != -1 && addedCount >= m_RecipeStep.MaxNbIngredientsToAdd;
	}

	protected override void Reset()
	{
		// Undoes the step by subtracting its ingredients from the bowl and the recipe, then
		// clearing the step's list.
		base.Reset();
		RemoveIngredientsFromBowl();
		RemoveIngredientsFromRecipe();
	}

	protected virtual void RemoveIngredientsFromBowl()
	{
		if (m_RecipeStep == null)
		{
			return;
		}
		if (m_Bowl == null)
		{
			// Looks the bowl up by key, guarded like the lookup in LoadStep.
			if (RecipeManager.Instance.BowlsInRecipe.ContainsKey(RecipeManager.Instance.GetCurrentRecipeStep().RecipeStepBowl(string.Empty)))
			{
				m_Bowl = (RecipeManager.Instance.BowlsInRecipe[RecipeManager.Instance.GetCurrentRecipeStep().RecipeStepBowl(string.Empty)] as Bowl);
			}
		}
		if (!(m_Bowl != null))
		{
			return;
		}
		foreach (RecipeIngredient value in m_RecipeStep.AddedIngredients.Values)
		{
			// Adding the negative quantity removes it from the bowl.
			m_Bowl.AddIngredient(value.IngredientType, 0f - value.Quantity, false);
		}
	}

	protected virtual void RemoveIngredientsFromRecipe()
	{
		if (m_RecipeStep != null)
		{
			foreach (RecipeIngredient value in m_RecipeStep.AddedIngredients.Values)
			{
				// The recipe loses InitialQuantity, whereas the bowl loses Quantity.
				RecipeManager.Instance.RemoveIngredientFromRecipe(value.IngredientType, value.InitialQuantity);
			}
		}
		m_RecipeStep.AddedIngredients.Clear();
	}

	protected virtual void OnToolTouchBegan()
	{
	}
}
