/*
 * Runs the food coloring step on screen. Choosing a coloring from the tray loads a
 * FoodColoringIngredientObject dropper, which is displayed over the bowl. Each finished splash the
 * dropper reports adds one drop to the recipe, the bowl and the step. Every tap or drop on a tray
 * item first clears the bowl's coloring and the step's added items. Choosing the same coloring
 * again only resets the dropper's tap count; choosing a different one replaces the dropper. The
 * view observes the dropper for splash and display events. Reset and backward navigation clear the
 * coloring and destroy the dropper.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using TelraTia.Extensions;


/**
 * Decoration with a food coloring
 * The bowl for decoration is added
 */
public class AddFoodColoringStepView : AddFoodColoringStepView<AddFoodColoringRecipeStep> {}

/**
 * Decoration with a food coloring
 * The bowl for decoration is added
 */
public class AddFoodColoringStepView<T> : RecipeStepView<T>, IBakingTrayListener where T : AddFoodColoringRecipeStep
{
    private const string CLEAR_BUTTON_ITEMID                    = "Clear";

    /// <summary>
    /// Drops added per finished splash.
    /// </summary>
    protected const int NUMBER_OF_DROP_BY_TAP                   = 1;
    /// <summary>
    /// Quantity given to each newly loaded dropper's ingredient.
    /// </summary>
    protected const int MAX_NUMBER_OF_DROP                      = 3;
	
    public Transform m_BowlAnchor;
	public AudioClip[] m_RandomDropsSFX;
    
    protected Bowl m_Bowl;
    protected FoodColoringIngredientObject m_SelectedFoodColoringIngredient;

    /// <summary>
    /// Passed to RegisterRecipeItem for the bowl; the dropper is registered with the opposite
    /// value.
    /// </summary>
    public bool m_DisplayIngredientOnRight = true;

    public FoodColoringIngredientObject SelectedFoodColoringIngredient
    {
        get
        {
            return m_SelectedFoodColoringIngredient;
        }
    }

    #region IItemTouchListener implementation
    /// <summary>
    /// ClearColoring runs first, so the drop count restarts even when the same coloring is tapped
    /// again. The same coloring then only resets its tap count, while a different coloring goes
    /// through LoadFoodColoringObject.
    /// </summary>
    public void OnItemTouchTap(ItemContainer itemContainer)
    {
        ClearColoring();
        if(m_SelectedFoodColoringIngredient != null)
        {
            if (m_SelectedFoodColoringIngredient.ItemID == itemContainer.m_ItemId)
            {
                m_SelectedFoodColoringIngredient.ResetNumberOfTap();
            }
            else
            {
                LoadFoodColoringObject(itemContainer);
            }
        }
        else
        {
            LoadFoodColoringObject(itemContainer);
        }
    }

    public void OnItemTouchDrag(ItemContainer itemContainer)
    {
    }

    /// <summary>
    /// Handled exactly like a tap.
    /// </summary>
    public void OnItemTouchDrop(ItemContainer itemContainer)
    {
        ClearColoring();
        if (m_SelectedFoodColoringIngredient != null)
        {
            if (m_SelectedFoodColoringIngredient.ItemID == itemContainer.m_ItemId)
            {
                m_SelectedFoodColoringIngredient.ResetNumberOfTap();
            }
            else
            {
                LoadFoodColoringObject(itemContainer);
            }
        }
        else
        {
            LoadFoodColoringObject(itemContainer);
        }
    }
    #endregion

    /// <summary>
    /// Unsubscribes from the bowl and the dropper so that neither one notifies a destroyed view.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (m_Bowl != null)
        {
            m_Bowl.UnregisterObserver(this);
            m_Bowl = null;
        }
        if (m_SelectedFoodColoringIngredient != null)
        {
            m_SelectedFoodColoringIngredient.UnregisterObserver(this);
            m_SelectedFoodColoringIngredient = null;
        }
    }


    public override void LoadStep()
    {
        base.LoadStep();

        if (m_RecipeStep != null)
        {
            // At the start of the step, the inactivity list holds only the Next button.
            InactivityManager.Instance.ClearList();
            InactivityManager.Instance.AddInactivityObject(m_NextButton.gameObject);

            // The bowl is taken from the recipe's bowls using the key the current step returns for
            // an empty name, and is placed at m_BowlAnchor.
            m_Bowl = RecipeManager.Instance.BowlsInRecipe[RecipeManager.Instance.GetCurrentRecipeStep().RecipeStepBowl(string.Empty)] as Bowl;
            RegisterRecipeItem(m_Bowl, m_BowlAnchor.position, m_BowlAnchor.localScale, m_DisplayIngredientOnRight, true);
        }
    }

    #region IObserver implementation
    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);
        // Only dropper notifications are handled here; all others go to the base class alone.
        if (subject is FoodColoringIngredientObject)
        {
            if (args is FoodColoringIngredientObject.eEvents)
            {
                FoodColoringIngredientObject.eEvents state = (FoodColoringIngredientObject.eEvents)args;
                switch (state)
                {
                    // Each completed splash adds NUMBER_OF_DROP_BY_TAP drops.
                    case FoodColoringIngredientObject.eEvents.SplashEnded:
                        AddFoodColoring();
                        break;
                    case FoodColoringIngredientObject.eEvents.AllIngredientsTapped:
                        // Once every tap is used up, the dropper is hidden; its later HIDDEN
                        // notification unloads it through OnIngredientHidden.
                        m_ItemPositionner.HideSingleItem(m_SelectedFoodColoringIngredient, null);
                        break;
                }
            }
            else if (args is RecipeItem.eItemState)
            {
                switch ((RecipeItem.eItemState)args)
                {
                    case RecipeItem.eItemState.DISPLAYED:
                        OnIngredientDisplayed();
                        break;
                    case RecipeItem.eItemState.HIDDEN:
                        OnIngredientHidden(subject as FoodColoringIngredientObject);
                        break;
                }
            }
        }
    }
    #endregion

    protected virtual void LoadFoodColoringObject(ItemContainer itemContainer)
    {
        string foodColoringType = itemContainer.m_ItemId;
        FoodColoringIngredientObject foodColoringIngredientObject = null;
        // A dropper is loaded only when none is selected or when the item id differs from the
        // selected ingredient type. An empty id loads nothing, so no object is passed on.
        if (m_SelectedFoodColoringIngredient == null || foodColoringType != m_SelectedFoodColoringIngredient.RecipeIngredient.IngredientType)
        {
            if (foodColoringType != String.Empty)
            {
                foodColoringIngredientObject = RecipeAssetsLoader.LoadAssetItem<FoodColoringIngredientObject>(foodColoringType, string.Empty);
                // The new dropper holds MAX_NUMBER_OF_DROP drops of the chosen coloring, measured
                // in DROP units.
                foodColoringIngredientObject.RecipeIngredient = new RecipeIngredient(itemContainer.m_ItemId, MAX_NUMBER_OF_DROP, BakingEnums.eIngredientUnit.DROP);
            }
        }
        if (foodColoringIngredientObject != null)
        {
            OnSetFoodColoringColor(foodColoringIngredientObject);
        }
    }

    /**
     * Initializes the FoodColoring object with a new color
     * Stops the splash of the currently applied FoodColoring object
     */
    public void OnSetFoodColoringColor(FoodColoringIngredientObject newFoodColoringIngredientObject)
    {
        // Does nothing until the step has its recipe data.
        if (m_RecipeStep != null)
        {
            InactivityManager.Instance.StartInactivityObject();

            if (m_SelectedFoodColoringIngredient != null)
            {
                // A different or empty type replaces the current dropper: its splash stops, it is
                // hidden, the field is cleared and the bowl coloring is wiped.
                if (m_SelectedFoodColoringIngredient.RecipeIngredient.IngredientType != newFoodColoringIngredientObject.RecipeIngredient.IngredientType ||
                    newFoodColoringIngredientObject.RecipeIngredient.IngredientType == String.Empty)
                {
                    m_SelectedFoodColoringIngredient.StopSplash();
                    m_ItemPositionner.HideSingleItem(m_SelectedFoodColoringIngredient, null);
                    m_SelectedFoodColoringIngredient = null;
                    ClearColoring();
                }
            }
            // If a dropper of the same type is still selected, the new object is left unused.
            if (m_SelectedFoodColoringIngredient == null && newFoodColoringIngredientObject.RecipeIngredient.IngredientType != String.Empty)
            {
                m_SelectedFoodColoringIngredient = newFoodColoringIngredientObject;
                if (m_SelectedFoodColoringIngredient != null)
                {
                    // The dropper is parented to the view and kept inactive until the positioner
                    // displays it at the bowl's add-ingredient anchor. The view subscribes to it
                    // after registration.
                    m_SelectedFoodColoringIngredient.transform.parent = this.transform;
                    m_SelectedFoodColoringIngredient.gameObject.SetActive(false);
                    Vector3 position = new Vector3(m_Bowl.m_AddIngredientAnchor.position.x, m_Bowl.m_AddIngredientAnchor.position.y, m_Bowl.m_AddIngredientAnchor.position.z);
                    RegisterRecipeItem(m_SelectedFoodColoringIngredient, position, m_Bowl.m_AddIngredientAnchor.localScale, !m_DisplayIngredientOnRight, true);
                    m_ItemPositionner.DisplaySingleItem(m_SelectedFoodColoringIngredient, null);
                    m_SelectedFoodColoringIngredient.RegisterObserver(this);
                }
            }
        }
    }

    #region StepView implementation
    protected override void OnStepViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnStepViewLoaded(parameters);
        
        // Returning from the next step clears the coloring and unloads the dropper.
        if (parameters.ValueEquals("STEP_NAVIGATION_KEY", "PREVIOUS_STEP"))
        {
            Reset();
        }
    }

    protected override void LoadTray()
    {
        base.LoadTray();

        if (m_TrayController != null)
        {
            // Makes this view receive the tray's tap and drop callbacks.
            m_TrayController.TrayListener = this;
        }
    }

    protected override void OnPreviousStep()
    {
        base.OnPreviousStep();
        Reset();
        // After resetting, the view stops observing the bowl when leaving backwards.
        m_Bowl.UnregisterObserver(this);
    }

    protected override void OnStepStarted()
    {
        base.OnStepStarted();
        ScrollItemController ic = m_TrayController.TrayDataController.m_ScrollItemController;
        // With several colorings, the tray opens and Next is shown right away. With a single
        // container, that coloring is loaded automatically; this branch expects at least one
        // container.
        if (ic.ItemContainers.Count > 1)
        {
            m_TrayController.OpenTray();
            ShowNextButton();
        }
        else
        {
            GameObject container = ic.ItemContainers[0];
            if (container != null)
            {
                DraggableItemContainer itemContainer = container.GetComponent<DraggableItemContainer>();
                LoadFoodColoringObject(itemContainer);
            }
        }
    }

    #endregion

    protected virtual void OnIngredientDisplayed()
    {
        // The displayed dropper joins the inactivity list and becomes active for taps.
        InactivityManager.Instance.AddInactivityObject(m_SelectedFoodColoringIngredient.gameObject);
        InactivityManager.Instance.StartInactivityObject();
        m_SelectedFoodColoringIngredient.IsActive = true;
    }

    protected virtual void OnIngredientHidden(FoodColoringIngredientObject foodColoringIngredientObject)
    {
        UnloadSelectedItem(foodColoringIngredientObject);
    }

    protected virtual void UnloadSelectedItem(FoodColoringIngredientObject foodColoringIngredientObject)
    {
        // A null argument does nothing. Otherwise the dropper is unsubscribed, removed from the
        // positioner and its GameObject is destroyed.
        if (foodColoringIngredientObject != null)
        {
            foodColoringIngredientObject.UnregisterObserver(this);
            m_ItemPositionner.UnregisterItem(foodColoringIngredientObject);
            GameObject.Destroy(foodColoringIngredientObject.gameObject);
        }
    }

    protected override void StartClosingSequence()
    {
        base.StartClosingSequence();
        // Stops here if the base closing sequence already left the view CLOSED.
        if (State == eStateId.CLOSED)
        {
            return;
        }

        if(m_SelectedFoodColoringIngredient != null)
        {
            m_SelectedFoodColoringIngredient.StopSplash();
        }
        m_TrayController.CloseTray();
    }

    protected virtual void AddFoodColoring()
    {
        // Requires a selected dropper, since only its SplashEnded event leads here.
        string ingredientType = m_SelectedFoodColoringIngredient.RecipeIngredient.IngredientType;

        // A coloring not already in the bowl first clears earlier colors, so the bowl holds one
        // color at a time.
        if(!m_Bowl.FoodColoringIngredients.ContainsKey(ingredientType))
        {
            m_Bowl.ClearFoodColoring();
        }

        RecipeManager.Instance.AddIngredientToRecipe(ingredientType, NUMBER_OF_DROP_BY_TAP, m_SelectedFoodColoringIngredient.RecipeIngredient.QuantityUnit);
        m_Bowl.AddFoodColoring(ingredientType, NUMBER_OF_DROP_BY_TAP);
        AddItem(ingredientType, NUMBER_OF_DROP_BY_TAP);

        // Worked example: with NumberOfRequiredDrops = 3, the third splash makes 3 >= 3 and shows
        // Next. Later splashes keep calling ShowNextButton.
        int addedQuantity = (int) m_RecipeStep.AddedItems[ingredientType];
        if (addedQuantity >= m_RecipeStep.NumberOfRequiredDrops)
        {
            ShowNextButton();
        }

		if (null != m_RandomDropsSFX && m_RandomDropsSFX.Length > 0)
		{
            // UnityEngine.Random.Range with ints excludes the maximum, so the index runs from 0 to
            // Length - 1. A null clip plays nothing.
            int randomNum = UnityEngine.Random.Range(0, m_RandomDropsSFX.Length);
			if (null != m_RandomDropsSFX[randomNum])
			{
                AudioManager.Instance.PlaySFX(m_RandomDropsSFX[randomNum]);
			}
		}
    }

    protected virtual void ClearColoring()
    {
        // The bowl is null before LoadStep has found it.
        if (m_Bowl != null)
        {
            m_Bowl.ClearFoodColoring();
        }

        ClearAddedItems();
    }

    protected override void Reset()
    {
        base.Reset();
        // Clears the coloring before unloading the dropper; a null dropper is skipped.
        ClearColoring();
        UnloadSelectedItem(m_SelectedFoodColoringIngredient);
    }
}
