using UnityEngine;

/// <summary>
/// Concrete non-generic type so Unity can attach it as a component.
/// </summary>
public class DynamicIngredientCuttingStepView: DynamicIngredientCuttingStepView<DynamicIngredientCuttingRecipeStep>
{	
}

public class DynamicIngredientCuttingStepView<T> : IngredientCuttingStepView<T> where T : DynamicIngredientCuttingRecipeStep
{
	private bool m_FirstIngredientCut;

	/// <summary>
	/// If the step drops into a bowl but has none, the bowl is borrowed from the dessert so the
	/// drop has a target.
	/// </summary>
	public override void LoadStep()
	{
		base.LoadStep();

		// HACK: Only because I can't access the protected m_RecipeStep.m_Will drop.
		if (null == m_Bowl && m_RecipeStep.WillDrop)
		{
			LoadBowlFromDessert();
		}        

		// Snapping makes the tray centre on the selected item.
		if (m_TrayController is CenteredTrayController)
		{
			(m_TrayController as CenteredTrayController).m_SnapToChallengeItem = true;
		}
	}



	protected override void DropIngredientIntoBowl()
	{
		base.DropIngredientIntoBowl();
		DestroyIngredient();
	}
	
	/// <summary>
	/// The first call keeps the current state; later calls switch the animation state to CUTTING.
	/// </summary>
	protected override void CreateCuttableIngredient(string ingredient)
	{
		SlicingSequence oldIngredient = m_CuttingSequence;

		// change recipe step animation to second one
		if( m_FirstIngredientCut )
		{
			m_CurrentState = eCuttingIngredientState.CUTTING;
		}
		m_FirstIngredientCut = true;

		m_CurrentIngredient = ingredient;
		SendEvent(EVENT_INGREDIENT_SELECTED, m_CurrentIngredient);
		
		// Load cuttable ingredient and add observer
		m_CuttingSequence = LoadCuttableIngredient(ingredient);

		// When an ingredient is replaced, the tool is re-parented and its tweens stopped before
		// the old sequence is destroyed, then the tool is bound to the new sequence.
		if (null != oldIngredient)
		{
			m_CuttingTool.transform.parent = CustomSceneSetup.m_ToolAnchor;
			iTween.Stop(m_CuttingTool.gameObject);
			GameObject.Destroy(oldIngredient.gameObject);
			m_CuttingSequence.RegisterObserver(this);
			m_CuttingSequence.SetTool(m_CuttingTool);
			m_CuttingSequence.CurrentSliceSection.Reset();
		}

		if (CustomSceneSetup != null)
		{
			m_CuttingSequence.transform.parent = CustomSceneSetup.m_IngredientAnchor;
		}
		
		m_CuttingSequence.transform.localPosition = Vector3.zero + m_CuttingSequence.m_PositionOffset;
		OnIngredientCreated();
	}
	
	protected override void OnIngredientCreated()
	{
		// CLOSE TRAY
		if (m_TrayController != null && m_HideTrayOnCuttableSelected)
		{
			m_TrayController.CloseTray();
		}
		
		// With no tool, two or more appliances show a choice menu, one loads it directly, and zero
		// loads nothing.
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
			m_CuttingSequence.RegisterObserver(this);
			m_CuttingSequence.SetTool(m_CuttingTool);
			m_CuttingSequence.CurrentSliceSection.Reset();
		}
	}
	
	protected override void UpdateToNextState()
	{
		base.UpdateToNextState();
		switch (m_CurrentState)
		{
		// Covers the case where the tray was not closed on selection.
		case eCuttingIngredientState.MOVE_TOOL_TO_ANCHOR:

			// CLOSE TRAY
			if (m_TrayController != null && !m_HideTrayOnCuttableSelected)
			{
				m_TrayController.CloseTray();
			}

			break;
		}
	}	

	protected override void AddItem(string item, float quantity)
	{
            // Items are saved under the step's nickname when the step asks for it. Special-order
            // requests update even with no step.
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

	#region ItemContainer
	public override void OnItemTouchTap(ItemContainer itemContainer)
	{
		// The event is sent before base handling runs.
		SendEvent(ADD_ITEM_EVENT_NAME, itemContainer.m_ItemId);
		base.OnItemTouchTap(itemContainer);
	}
	#endregion ItemContainer

	/// <summary>
	/// Clears everything under the ingredient anchor after each drop into the bowl.
	/// </summary>
	private void DestroyIngredient()
	{
		// destroy ingredient
		foreach (Transform ingredient in CustomSceneSetup.m_IngredientAnchor)
		{
			GameObject.Destroy(ingredient.gameObject);
		}
	}


	 // This is kinda Hacky but:
	 // The bowl DOES NOT Belong to this step,
	 // The previous step was probably the mixing bowl step and loaded this bowl to the scene.
	 // With the recipe step currently as is. There is no "nice" way of sending the bowl to this one.
	 // 
	 // The previous step loaded the bowl and this one need it to be active in the scene in order to load this properly.
	 // We need to do a probably better implementation to work with the recipe steps
	 // For now this will do.
	private void LoadBowlFromDessert()
	{
		// The dessert is looked up by the step's dessert key; a dessert without a Bowl leaves
		// m_Bowl null.
		string dessertConstant = m_RecipeStep.RecipeStepDessert(string.Empty);
		Dessert dessert = RecipeManager.Instance.DessertsInRecipe[dessertConstant] as Dessert;
		if (dessert != null)
		{
			m_Bowl = dessert.GetComponent<Bowl>();
		}

		if (m_Bowl != null)
		{
			m_Bowl.RegisterObserver(this);

			// The borrowed bowl is hidden from the item positioner.
			m_ItemPositionner.HideSingleItem(m_Bowl, null);
		}
   	}
}
