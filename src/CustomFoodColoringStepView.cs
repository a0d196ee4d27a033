/*
 * Customizes the food coloring step so each coloring bottle is built from one shared asset and
 * tinted from a game color palette keyed by item ID. Loading an item spawns and tints a bottle,
 * then hands it to the parent view through OnSetFoodColoringColor. Each drop goes to the recipe,
 * the bowl and the step's own tally, and that tally drives the next button and, through Update,
 * the step's finish. Opening the view also moves the transfer pot bowl, when the recipe has one,
 * to the bottle's start position.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Security;

public class CustomFoodColoringRecipeStep : AddFoodColoringRecipeStep
{
    public CustomFoodColoringRecipeStep(SecurityElement child) : base(child)
    {   
    }    
}

public class CustomFoodColoringStepView : CustomFoodColoringStepView<CustomFoodColoringRecipeStep>
{
}

public class CustomFoodColoringStepView<T> : AddFoodColoringStepView<AddFoodColoringRecipeStep> where T : CustomFoodColoringRecipeStep
{
    /// <summary>
    /// Shared start position for both the spawned bottle and the transfer pot bowl.
    /// </summary>
    private static readonly Vector3 STARTING_POSITION = new Vector3(1200.0f, 0, 0);
    private string m_FoodColoringName;
    private int m_NumberOfDropsAdded;

    /* OVERRIDE FUNCTION */
    protected override void Update()
    {
        base.Update();
        // The threshold here is fixed at three, separate from the NumberOfRequiredDrops check that
        // shows the next button in AddFoodColoring.
        if (m_NumberOfDropsAdded >= 3)
        {
            OnStepFinish();
        }
    }
    protected override void OnStepViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnStepViewLoaded(parameters);
        if (RecipeManager.Instance.BowlsInRecipe.ContainsKey("TransferCupcakePot"))
        {
            Bowl bowl = RecipeManager.Instance.BowlsInRecipe["TransferCupcakePot"] as Bowl;
            bowl.transform.position = STARTING_POSITION;
            bowl.gameObject.SetActive(true);
        }
    }

    protected override void LoadFoodColoringObject(ItemContainer itemContainer)
    {
        string itemId = itemContainer.m_ItemId;

        if (string.IsNullOrEmpty(itemId))
        {
            return;
        }

        const string FOOD_COLORING_OBJECT = "FoodColoring";
        string ingredientType = FOOD_COLORING_OBJECT + itemContainer.m_ItemId;
        FoodColoringIngredientObject fcObj = null;

        // A new bottle is built only when none is selected or the selected one has a different
        // type; for item ID Blue the type is FoodColoringBlue, and picking Blue again skips
        // loading.
        if ((m_SelectedFoodColoringIngredient == null) || (0 != m_SelectedFoodColoringIngredient.RecipeIngredient.IngredientType.CompareTo(ingredientType)))
        {
            fcObj = RecipeAssetsLoader.LoadAssetItem<FoodColoringIngredientObject>(FOOD_COLORING_OBJECT, string.Empty);
            fcObj.gameObject.transform.position = STARTING_POSITION;
            m_FoodColoringName = ingredientType;
            SetColor(itemId, fcObj.gameObject);
            fcObj.RecipeIngredient = new RecipeIngredient(m_FoodColoringName, 3f, BakingEnums.eIngredientUnit.DROP);
        }

        // fcObj stays null when the selected bottle already matches, so the parent is told only
        // when a new bottle was made.
        if (fcObj != null)
        {
            // Let our parent object know we set a food coloring color once we really did so.
            OnSetFoodColoringColor(fcObj);
        }
    }

    protected override void AddFoodColoring()
    {
        string foodColoringName = m_FoodColoringName;
        // Adding a color the bowl does not hold clears the bowl's earlier coloring first, so the
        // new color replaces the old one.
        if (!m_Bowl.FoodColoringIngredients.ContainsKey(foodColoringName))
        {
            m_Bowl.ClearFoodColoring();
        }

        // Each call adds exactly one drop, in the unit of the selected ingredient.
        RecipeManager.Instance.AddIngredientToRecipe(foodColoringName, 1f,
            m_SelectedFoodColoringIngredient.RecipeIngredient.QuantityUnit);
        m_Bowl.AddFoodColoring(foodColoringName, 1f);

        AddItem(foodColoringName, 1f);
        // The count is read back from the step's AddedItems after AddItem, so it is the running
        // total for this color rather than the drops of this call.
        m_NumberOfDropsAdded = (int)m_RecipeStep.AddedItems[foodColoringName];

        if (m_NumberOfDropsAdded >= m_RecipeStep.NumberOfRequiredDrops)
        {
            ShowNextButton();
        }

        if (m_RandomDropsSFX != null && m_RandomDropsSFX.Length > 0)
        {
            // Random.Range with int bounds excludes the upper bound, so with 4 clips the index
            // runs from 0 to 3.
            int random = Random.Range(0, m_RandomDropsSFX.Length);
            if (null != m_RandomDropsSFX[random])
            {
                AudioManager.Instance.PlaySFX(m_RandomDropsSFX[random]);
            }
        }
    }

    protected override void OnIngredientDisplayed()
    {
        base.OnIngredientDisplayed();
        m_SelectedFoodColoringIngredient.StartPulsing();
    }
    /// <summary>
    /// Applies the palette's highlight, base and outline colors through one shader to the bottle
    /// sprite, its drop sprite and its splash particle renderer. Nothing changes unless the color
    /// ID is in GAME_COLORS and both the sprite and the custom component are found.
    /// </summary>
    private void SetColor(string colorItemId, GameObject obj)
    {
        BudgeSprite sprite = obj.GetComponentInChildren<BudgeSprite>();
        CustomFoodColoringIngredientObject customFoodColoringObj = obj.GetComponent<CustomFoodColoringIngredientObject>();

        if (GameConstants.GAME_COLORS.ContainsKey(colorItemId) && sprite != null && customFoodColoringObj != null)
        {
            ColorPalette colorPalette = GameConstants.GAME_COLORS[colorItemId];
            Color highlightColor = colorPalette.m_ColourHighlight;
            Color baseColor = colorPalette.m_ColourBase;
            Color outlineColor = colorPalette.m_ColourOutline;
            Shader gifboxShader = Shader.Find("TelraTia/GiftBoxColouring");
            sprite.renderer.material.shader = gifboxShader;
            sprite.renderer.material.SetColor("_HighlightColor", highlightColor);
            sprite.renderer.material.SetColor("_BaseColor", baseColor);
            sprite.renderer.material.SetColor("_OutlineColor", outlineColor);

            if (customFoodColoringObj.m_Drop != null)
            {
                BudgeSprite dropSprite = customFoodColoringObj.m_Drop.gameObject.GetComponent<BudgeSprite>();
                if (dropSprite != null)
                {
                    dropSprite.renderer.material.shader = gifboxShader;
                    dropSprite.renderer.material.SetColor("_HighlightColor", highlightColor);
                    dropSprite.renderer.material.SetColor("_BaseColor", baseColor);
                    dropSprite.renderer.material.SetColor("_OutlineColor", outlineColor);
                }
            }

            if (customFoodColoringObj.m_SplashParticle != null)
            {
                Renderer partRenderer = customFoodColoringObj.m_SplashParticle.renderer;
                if (partRenderer != null)
                {
                    partRenderer.material.shader = gifboxShader;
                    partRenderer.material.SetColor("_HighlightColor", highlightColor);
                    partRenderer.material.SetColor("_BaseColor", baseColor);
                    partRenderer.material.SetColor("_OutlineColor", outlineColor);
                }
            }
        }
    }

}
