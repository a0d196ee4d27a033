/*
 * Keeps a bowl's contents in two name-to-quantity dictionaries, one for regular ingredients and
 * one for food coloring, and keeps the content visuals in step through m_BowlContentController.
 * Each add looks the ingredient up in RecipeManager and updates a dictionary through
 * AddIngredientToBowl, which converts units and removes entries that reach zero. It then notifies
 * the controller and recomputes the tint. Copying from another bowl first clears this one, then
 * replays its coloring, ingredients and transferable special ingredients. The tint blends the
 * ingredient average toward the coloring average, and the transparency comes from category fill
 * ratios against the recipe maximum.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bowl : GenericBowl {
	/// <summary>
	/// Caps the blend toward the coloring tint at 80%. For example, 3 drops gives t = 0.8 * (3 / 3)
	/// = 0.8, and 1.5 drops gives 0.4.
	/// </summary>
	protected const float FOOD_COLORING_BOWL_RATIO = 0.8f;
	/// <summary>
	/// Food coloring custom constants 
	/// </summary>
	public const float FOOD_COLORING_NB_MAXIMUM_DROPS = 3;

	/// <summary>
	/// Threshold for quantity check due to float comparison
	/// </summary>
	protected const float QUANTITY_THRESHOLD = 0.001f;

	#region variables

	 public Transform m_AddIngredientAnchor = null;
	 public BoxCollider m_DraggingZone = null;
	[SerializeField]
	protected BoxCollider m_TopEdgeDraggingZone = null;

	[SerializeField]
	private bool m_ShowSpecialIngredientsAfterCopyOrTransfer = false;

	/// <summary>
	/// Only the setter is overridden, so reading uses the base getter. Every change is passed to
	/// the content controller so the visuals react when a transfer starts or stops.
	/// </summary>
	public override bool IsTransfering {
		set {
			base.IsTransfering = value;
			this.m_BowlContentController.OnTransfer(value);
		}
	}

	/// <summary>
	/// Keys are ingredient names. Values are accumulated amounts, unit-converted unless they came
	/// in as a transfer. Entries at zero or below are removed.
	/// </summary>
	protected Dictionary<string, float> m_CurrentIngredientsInBowl = new Dictionary<string, float>();

	/// <summary>
	/// Returns the live dictionary, not a copy; CopyContentFrom iterates the source bowl's
	/// dictionary directly.
	/// </summary>
	public Dictionary<string, float> CurrentIngredientsInBowl {
		get {
			return m_CurrentIngredientsInBowl;
		}
	}

	/// <summary>
	/// Kept apart from the ingredients because GetCategoryCurrentQuantity reads only
	/// m_CurrentIngredientsInBowl, so coloring changes the tint but not the fill ratios.
	/// </summary>
	protected Dictionary<string, float> m_FoodColoring = new Dictionary<string, float>();
	public Dictionary<string, float> FoodColoringIngredients {
		get {
			return m_FoodColoring;
		}
	}

	public Transform TransferAnchor {get {return this.m_BowlContentController.TransferAnchor;}}
	public BoxCollider TopEdgeDraggingZone {get {return this.m_TopEdgeDraggingZone;}}

	[SerializeField]
	private bool m_UpdateTintOnStart = true;

	#endregion

	#region Unity Methods

	/// <summary>
	/// When the flag is set, the first tint is computed here so preset contents show correctly
	/// before any add.
	/// </summary>
	protected override void Start () {
		base.Start();
		if(m_UpdateTintOnStart) {
			UpdateAverageTint();
		}
	}

	/// <summary>
	/// After this both dictionaries are null.
	/// </summary>
	protected override void OnDestroy () {
		base.OnDestroy();

		if(m_CurrentIngredientsInBowl != null) {
			m_CurrentIngredientsInBowl.Clear();
			m_CurrentIngredientsInBowl = null;
		}

		if(m_FoodColoring != null) {
			m_FoodColoring.Clear();
			m_FoodColoring = null;
		}
	}
	#endregion

	#region Public Methods
	public virtual bool ContainsIngredient(string ingredientType) {
		return m_CurrentIngredientsInBowl.ContainsKey(ingredientType) ? m_CurrentIngredientsInBowl[ingredientType] > 0 : false;
	}

	/// <summary>
	/// Names missing from RecipeManager.Ingredients are ignored. CurrentRecipeIngredients is
	/// indexed directly, so it must also contain the name. With isTransfer the quantity is stored
	/// as given and skips unit conversion.
	/// </summary>
	public virtual void AddIngredient(string ingredientType, float quantity, bool isTransfer = false) {
		if (RecipeManager.Instance.Ingredients.ContainsKey(ingredientType)) {
			Ingredient ingredient = RecipeManager.Instance.Ingredients[ingredientType];
			RecipeIngredient recipeIngredient = RecipeManager.Instance.CurrentRecipeIngredients[ingredientType];		       
			AddIngredientToBowl(ingredientType, quantity, recipeIngredient.QuantityUnit, ref m_CurrentIngredientsInBowl, isTransfer);
			m_BowlContentController.OnIngredientAdded(ingredient, quantity, isTransfer);
			UpdateAverageTint();
		}
	}

	/// <summary>
	/// Hands each coloring amount back to the recipe as a negative drop count before clearing, then
	/// retints.
	/// </summary>
	public virtual void ClearFoodColoring() {
		foreach(string colorType in m_FoodColoring.Keys) {
			RecipeManager.Instance.AddIngredientToRecipe(colorType, -m_FoodColoring[colorType], BakingEnums.eIngredientUnit.DROP);
		}

		m_FoodColoring.Clear();
		UpdateAverageTint();
	}

	/// <summary>
	/// Same path as AddIngredient but into m_FoodColoring, and never as a transfer, so the quantity
	/// is always unit-converted.
	/// </summary>
	public virtual void AddFoodColoring(string ingredientName, float quantity) {
		if(RecipeManager.Instance.Ingredients.ContainsKey(ingredientName)) {
			Ingredient ingredient = RecipeManager.Instance.Ingredients[ingredientName];
			RecipeIngredient recipeIngredient = RecipeManager.Instance.CurrentRecipeIngredients[ingredientName];
			AddIngredientToBowl(ingredientName, quantity, recipeIngredient.QuantityUnit, ref m_FoodColoring);
			m_BowlContentController.OnIngredientAdded(ingredient, quantity, false);
			UpdateAverageTint();
		}
	}

	/// <summary>
	/// m_CopyFromID comes from the base class. The source bowl is resolved by ID in
	/// RecipeManager.BowlsInRecipe.
	/// </summary>
	public override void Copy() {
		if(!string.IsNullOrEmpty(m_CopyFromID)) {
			Bowl fromBowl = RecipeManager.Instance.BowlsInRecipe[m_CopyFromID] as Bowl;
			CopyContentFrom(fromBowl);
		}
	}

	/// <summary>
	/// Coloring goes first, then ingredients flagged as transfers so their stored amounts are
	/// copied without conversion. Special ingredients are copied by count only, and only when the
	/// first item in the list reports CanTransferBowls.
	/// </summary>
	public virtual void CopyContentFrom(Bowl fromBowl) {
		ClearBowlContent();
		foreach(KeyValuePair<string, float> colorPair in fromBowl.FoodColoringIngredients) {
			AddFoodColoring(colorPair.Key, colorPair.Value);
		}

		foreach(KeyValuePair<string, float> ingredientPair in fromBowl.CurrentIngredientsInBowl) {
			AddIngredient(ingredientPair.Key, ingredientPair.Value, true);
		}

		foreach(KeyValuePair<string, List<SpecialIngredient>> bowlSpecialIngredientPair in fromBowl.BowlContentController.SpecialIngredients) {
			if (bowlSpecialIngredientPair.Value.Count > 0 &&
				bowlSpecialIngredientPair.Value[0].CanTransferBowls) {

				AddSpecialIngredient(bowlSpecialIngredientPair.Key, bowlSpecialIngredientPair.Value.Count, true);
			}
		}

		if(m_ShowSpecialIngredientsAfterCopyOrTransfer) {
			ShowSpecialIngredients();
		}
	}

	/// <summary>
	/// Only OTHER and SOLID ingredients reach the controller, with quantity as the amount and the
	/// transfer flag always passed as false.
	/// </summary>
	public virtual void AddSpecialIngredient(string ingredientType, float quantity, bool isTransfer = false) {
		if (RecipeManager.Instance.Ingredients.ContainsKey(ingredientType)) {
			Ingredient ingredient = RecipeManager.Instance.Ingredients[ingredientType];

			if(ingredient.IngredientCategory == BakingEnums.eIngredientCategory.OTHER || ingredient.IngredientCategory == BakingEnums.eIngredientCategory.SOLID) {
				m_BowlContentController.OnIngredientAdded(ingredient, quantity, false);
			}
		}
	}

	public virtual void ShowSpecialIngredients() {
		EnableSpecialIngredientRenderer();
	}

	public virtual void HideSpecialIngredients() {
		EnableSpecialIngredientRenderer(false);
	}

	/// <summary>
	/// nbDrops counts only LIQUID-category coloring entries. Color.Lerp clamps t, so 4 drops gives
	/// 0.8 * 4/3 ≈ 1.07, which becomes 1 and returns the pure coloring tint.
	/// </summary>
	public virtual Color GetAverageTint() {
		Color bowlTint = BakingUtils.GetAverageTint(m_CurrentIngredientsInBowl, this.BowlContentController.SpecialIngredients);

		if (m_FoodColoring.Count > 0) {
			Color coloringTint = BakingUtils.GetAverageTint(m_FoodColoring, null);
			float nbDrops = BakingUtils.GetQuantity(m_FoodColoring, BakingEnums.eIngredientCategory.LIQUID, false);
			bowlTint = Color.Lerp(bowlTint, coloringTint, FOOD_COLORING_BOWL_RATIO * (nbDrops / FOOD_COLORING_NB_MAXIMUM_DROPS));
		}

		return bowlTint;
	}

	/// <summary>
	/// Dry transparency is scaled by what the liquid leaves. A liquid ratio of 0.25 and a powder
	/// ratio of 0.8 give dry = 0.8 * 0.75 = 0.6.
	/// </summary>
	public virtual void UpdateAverageTint() {
		float liquidTransparency = GetRatio(BakingEnums.eIngredientCategory.LIQUID);
		float dryIngredientTransparency = GetRatio(BakingEnums.eIngredientCategory.POWDER) * (1 - liquidTransparency);
		m_BowlContentController.UpdateContentAverageTint(liquidTransparency, dryIngredientTransparency, GetAverageTint());
	}

	public override void Reset() {
		base.Reset();
		if(this.m_BowlContentController != null) {
			this.m_BowlContentController.Reset();
		}
	}

	/// <summary>
	/// Special ingredients feed GetAverageTint, so the tint is recomputed after the controller
	/// removes one.
	/// </summary>
	public virtual void ResetMixingIngredient(string ingredientType) {
		m_BowlContentController.ResetSpecialIngredient(ingredientType);
		UpdateAverageTint();
	}

	#endregion

	#region IStepChangeListener
	/// <summary>
	/// Setting IsTransfering to false also notifies the content controller through the overridden
	/// setter.
	/// </summary>
	public override void OnStepChange() {
		BowlTransferController transferController = this.GetComponent<BowlTransferController>();
		if(transferController != null) {
			transferController.GetReadyToExit();
		}

		IsTransfering = false;
	}

	/// <summary>
	/// Ready only when no transfer is running and either there is no BowlTransferController or it
	/// reports ready itself.
	/// </summary>
	public override bool IsReadyToExit() {
		BowlTransferController transferController = this.GetComponent<BowlTransferController>();
		return !IsTransfering && (transferController != null ? transferController.IsReadyToExit() : true);
	}
	#endregion

	#region Protected methods

	/// <summary>
	/// Empties the special ingredients, the ingredients and the coloring, then retints once at the
	/// end.
	/// </summary>
	protected void ClearBowlContent() {
		this.m_BowlContentController.ClearSpecialIngredients();
		this.m_CurrentIngredientsInBowl.Clear();

		foreach(string colorType in m_FoodColoring.Keys) {
			// Negative amounts are passed through AddIngredient, which removes them from the
			// ingredient dictionary, not from m_FoodColoring; the colouring entries are cleared after the loop.
			AddIngredient(colorType, -m_FoodColoring[colorType]);
		}
		m_FoodColoring.Clear();

		UpdateAverageTint();
	}

	/// <summary>
	/// With a = existing amount, adding -100 to 100 gives 0, which is removed. Adding -99.9995 to
	/// 100 leaves 0.0005, which is removed because the quantity is negative and the result is below
	/// the threshold. A positive 0.0005 is kept. &amp;&amp; binds tighter than ||.
	/// </summary>
	protected virtual void AddIngredientToBowl(string ingredientType, float quantity, BakingEnums.eIngredientUnit unitType, ref Dictionary<string, float> ingredientDictionary, bool isTransfer = false) {
		float multiplier = isTransfer ? quantity : BakingUtils.ConvertToMillimiters(ingredientType, quantity, unitType);

		if (!ingredientDictionary.ContainsKey(ingredientType)) {
			ingredientDictionary.Add(ingredientType, multiplier);
		}
		else {
			ingredientDictionary[ingredientType] += multiplier;
		}

		if (ingredientDictionary[ingredientType] <= 0 || quantity < 0 && ingredientDictionary[ingredientType] < QUANTITY_THRESHOLD) {
			ingredientDictionary.Remove(ingredientType);
            OnIngredientRemoved(ingredientType);
        }
	}

    /// <summary>
    /// Hook for subclasses, called after an entry is removed from either dictionary.
    /// </summary>
    protected virtual void OnIngredientRemoved(string ingredientType) {
    }

	protected virtual float GetCategoryCurrentQuantity(BakingEnums.eIngredientCategory category) {
		return BakingUtils.GetQuantity(m_CurrentIngredientsInBowl, category, false);
	}

	/// <summary>
	/// With a recipe maximum of 200 and a current amount of 250, the result clamps to 1. A maximum
	/// of 0 returns 0 instead of dividing.
	/// </summary>
	protected virtual float GetRatio(BakingEnums.eIngredientCategory category){
		float totalQuantity = RecipeManager.Instance.GetRecipeCategoryMaxQuantity(category);
		return totalQuantity == 0 ? 0 : Mathf.Clamp01(GetCategoryCurrentQuantity(category) / totalQuantity);
	}

	/// <summary>
	/// Passing true to GetComponentsInChildren includes inactive children, so hidden objects are
	/// toggled too.
	/// </summary>
	private void EnableSpecialIngredientRenderer(bool enable = true) {
		foreach (KeyValuePair<string, List<SpecialIngredient>> pair in this.BowlContentController.SpecialIngredients) {
			foreach (SpecialIngredient specialIngredient in pair.Value) {
				MeshRenderer[] renderers = specialIngredient.GetComponentsInChildren<MeshRenderer>(true);
				foreach (MeshRenderer renderer in renderers) {
					renderer.enabled = enable;
				}
			}
		}
	}

	#endregion
}
