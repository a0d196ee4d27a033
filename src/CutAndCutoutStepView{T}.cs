/*
 * Adds a cutout phase to each round of the dynamic cutting step. Tapping a fruit records its id
 * and shows the appliance button. When the cut pieces leave, the cutting items are cleared, and
 * once the board is hidden the fruit and cutout tool are loaded. When the fruit appears, the
 * movement controller is set up. Dragging the tool to the fruit's cutout anchor cuts the shape.
 * After the tool returns, two half-second timers hide the items and then advance the state. The
 * step finishes once the added item count reaches the step's maximum.
 */
using System;
using UnityEngine;

public class CutAndCutoutStepView<T> : DynamicIngredientCuttingStepView<T> where T : CutAndCutoutRecipeStep
{
	private const float DELAY_AFTER_CUTOUT_DURATION = 0.5f;

	private const float DELAY_BETWEEN_STEPS_DURATION = 0.5f;

	private const string COUTOUT_PATH = "IngredientObject/Cutout";

	private const string CUTTING_ITEM_TAG = "CutoutTool";

	public const string CUTOUT_STEP = "CUTOUT_STEP";

	[SerializeField]
	private CutAndCutoutMovementController m_MovementController;

	[SerializeField]
	private bool m_HideApplianceSelectionButtonOncePressed;

	private CuttableFruit m_CurrentFruit;

	private string m_CurrentFruitId = string.Empty;

	private CutAndCutoutTool m_CutoutTool;

	/// <summary>
	/// Both timers only count down because Update pumps them every frame.
	/// </summary>
	private Timer m_DelayAfterCutoutTimer = new Timer(DELAY_AFTER_CUTOUT_DURATION);

	private Timer m_DelayBetweenStepsTimer = new Timer(DELAY_BETWEEN_STEPS_DURATION);

	protected CutAndCutoutSceneSetup CustomSceneSetup => SceneSetup as CutAndCutoutSceneSetup;

	protected override void Awake()
	{
		base.Awake();
		// The appliance button stays hidden until a fruit is tapped.
		HideApplianceSelectionButton();
	}

	protected override void Update()
	{
		base.Update();
		m_DelayAfterCutoutTimer.Update();
		m_DelayBetweenStepsTimer.Update();
	}

	public override void OnNotify(ISubject subject, object args)
	{
		// Movement-controller events are handled before the base class sees them.
		if (subject is CutAndCutoutMovementController && args is CutAndCutoutMovementController.eTouchControllerEvent)
		{
			switch ((CutAndCutoutMovementController.eTouchControllerEvent)args)
			{
			case CutAndCutoutMovementController.eTouchControllerEvent.DRAGGED_TO_CUTOUT_ANCHOR:
				OnDraggedToCutoutAnchor();
				break;
			case CutAndCutoutMovementController.eTouchControllerEvent.MOVED_BACK_TO_INITIAL_ANCHOR:
				OnMovedBackToInitialAnchor();
				break;
			}
		}
		base.OnNotify(subject, args);
	}

	public override void OnItemTouchTap(ItemContainer itemContainer)
	{
		// A tap counts only when it satisfies the first-time-user-experience special order
		// request, so other taps are ignored entirely.
		if (SatisfiesFirstTimeUserExperienceSpecialOrderRequest(itemContainer.m_ItemId))
		{
			base.OnItemTouchTap(itemContainer);
			// This id is used later to load the cutout version of the same fruit.
			m_CurrentFruitId = itemContainer.m_ItemId;
			SendEvent(ADD_ITEM_EVENT_NAME, itemContainer.m_ItemId);
			ShowApplianceSelectionButton();
		}
	}

	protected override void CuttablesGoingOut()
	{
		AddIngredient();
		HideApplianceSelectionButton();
		// This clears the cutting phase's items and destroys any fruit left from the previous
		// cutout round.
		HideCuttingStepItems();
	}

	protected override void OnStateChanged(eCuttingIngredientState previousState)
	{
		// The DROPPING state is ignored here, so neither the finish check nor base handling runs
		// for it.
		if (m_CurrentState != eCuttingIngredientState.DROPPING)
		{
			// For example, with a maximum of 3, the state change after the third added item ends
			// the step instead of starting another round.
			if (m_RecipeStep.AddedItems.Count >= m_RecipeStep.MaxNbIngredientsToAdd)
			{
				OnStepFinish();
			}
			else
			{
				base.OnStateChanged(previousState);
			}
		}
	}

	protected override void OnStepFinish()
	{
		base.OnStepFinish();
		// The step stops listening to the controller and disables it, so leftover drag events
		// cannot act on a finished step.
		if (m_MovementController != null)
		{
			m_MovementController.UnregisterObserver(this);
			m_MovementController.IsActive = false;
		}
	}

	protected override void OnCuttingBoardHidden()
	{
		base.OnCuttingBoardHidden();
		// The cutout phase begins only when the board is hidden as the cut pieces leave.
		if (m_CurrentState == eCuttingIngredientState.CUTTABLE_GOING_OUT)
		{
			ShowCutoutStepItems();
			UpdateToNextState();
		}
	}

	protected override void ReplaceAppliance(ApplianceTool appliance)
	{
		base.ReplaceAppliance(appliance);
		if (m_HideApplianceSelectionButtonOncePressed)
		{
			// The button is destroyed, not hidden, so it cannot be shown again for later fruits.
			UnityEngine.Object.Destroy(m_ApplianceToolSelectionButton.gameObject);
		}
	}

	protected override void AddItem(string item, float quantity)
	{
		// Special order requests are refreshed even when no step is bound.
		if (m_RecipeStep != null)
		{
			if (m_RecipeStep.SaveItems)
			{
				RecipeManager.Instance.AddToSaveItemList(item, m_RecipeStep.StepNickName);
			}
			m_RecipeStep.AddItem(item, quantity);
			m_ItemsForTelemetry.Add(item);
		}
		UpdateSpecialOrderRequests();
	}

	private void InitializeMovementController()
	{
		// A failed fruit load or missing controller is only logged, which leaves the cutout phase
		// without drag input.
		if (m_CurrentFruit == null)
		{
			Debug.LogError("m_CurrentFruit is null.", base.gameObject);
		}
		else if (m_MovementController == null)
		{
			Debug.LogError("m_MovementController is null.", base.gameObject);
		}
		else
		{
			// The drag target is the fruit's cutout collider, and the return anchor is the tool's
			// scene anchor.
			m_MovementController.Init(m_CurrentFruit.CutoutAnchor, CustomSceneSetup.CutoutToolAnchor);
			m_MovementController.RegisterObserver(this);
			m_MovementController.TouchController = m_CutoutTool.TouchController;
			// Reset must come last, because it configures the drag from the anchor and touch
			// controller set just above.
			m_MovementController.Reset();
		}
	}

	private void LoadCutoutTool()
	{
		// The tool is the recipe item registered under the "CutoutTool" tag.
		m_CutoutTool = (RecipeManager.Instance.GetRecipeItem(m_RecipeStep.RetrieveComponentIDByTag("CutoutTool")) as CutAndCutoutTool);
		if (m_CutoutTool != null)
		{
			m_CutoutTool.gameObject.SetActive(value: false);
			Transform cutoutToolAnchor = CustomSceneSetup.CutoutToolAnchor;
			RegisterRecipeItem(m_CutoutTool, cutoutToolAnchor.position, cutoutToolAnchor.localScale);
			m_ItemPositionner.DisplaySingleItem(m_CutoutTool);
			m_CutoutTool.ToggleHint(isActive: true);
		}
		// CUTOUT_STEP is sent whether or not a tool was found.
		SendEvent("CUTOUT_STEP");
	}

	private void LoadFruit()
	{
		// Loads the cutout prefab of the tapped fruit, using the id stored on tap.
		m_CurrentFruit = RecipeAssetsLoader.LoadAssetItem<CuttableFruit>(m_CurrentFruitId, "IngredientObject/Cutout");
		if (m_CurrentFruit != null)
		{
			m_CurrentFruit.gameObject.SetActive(value: false);
			// The fruit is parented to this view so it can be destroyed with the next round's
			// cleanup.
			m_CurrentFruit.gameObject.transform.parent = base.gameObject.transform;
			Transform cutoutIngredientAnchor = CustomSceneSetup.CutoutIngredientAnchor;
			RegisterRecipeItem(m_CurrentFruit, cutoutIngredientAnchor.position, cutoutIngredientAnchor.localScale, false);
			m_ItemPositionner.DisplaySingleItem(m_CurrentFruit, OnCutoutFruitDisplayed);
		}
	}

	private void OnCutoutToolHidden()
	{
		// Second delay: the state advances half a second after the tool finishes hiding.
		m_DelayBetweenStepsTimer.m_OnDone = UpdateToNextState;
		m_DelayBetweenStepsTimer.Start();
	}

	private void OnCutoutFruitDisplayed()
	{
		InitializeMovementController();
	}

	private void OnDraggedToCutoutAnchor()
	{
		m_CutoutTool.ToggleHint(isActive: false);
		m_CurrentFruit.CutShape();
	}

	private void OnMovedBackToInitialAnchor()
	{
		// First delay: the items are hidden half a second after the tool returns.
		m_DelayAfterCutoutTimer.m_OnDone = HideCutoutStepItems;
		m_DelayAfterCutoutTimer.Start();
	}

	private void OnRecipeItemDisplayed()
	{
		UpdateToNextState();
	}

	private void ShowCutoutStepItems()
	{
		LoadFruit();
		LoadCutoutTool();
	}

	private void HideCutoutStepItems()
	{
		m_ItemPositionner.HideSingleItem(m_CurrentFruit);
		// Only the tool's hide callback continues the flow; the fruit is hidden without one.
		m_ItemPositionner.HideSingleItem(m_CutoutTool, OnCutoutToolHidden);
	}

	private void HideCuttingStepItems()
	{
		m_ItemPositionner.DestroyAllItems();
		m_ItemPositionner.HideSingleItem(m_CuttingBoard);
		if (m_CurrentFruit != null)
		{
			UnityEngine.Object.Destroy(m_CurrentFruit.gameObject);
		}
	}
}
