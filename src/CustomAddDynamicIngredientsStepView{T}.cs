/*
 * Add-ingredients step view that plays the bowl's hint animation while an ingredient is shown and
 * stops it when the ingredient is hidden.
 */
using UnityEngine;

public class CustomAddDynamicIngredientsStepView<T> : AddDynamicIngredientsStepView<T> where T : CustomAddDynamicIngredientsRecipeStep
{
	private const string BOWL_TAG = "Soup";

	private HintAnimation m_HintAnimation;

	protected override void OnStepStarted()
	{
		base.OnStepStarted();
		// The bowl is found through the component tagged "Soup" in the current step. This must run
		// before either display callback, which use the cached hint.
		RecipeItem recipeItem = RecipeManager.Instance.GetRecipeItem(RecipeManager.Instance.GetCurrentRecipeStep().RetrieveComponentIDByTag("Soup"));
		m_HintAnimation = recipeItem.GetComponent<BowlTransferController>().m_HintAnimation;
	}

	protected override void OnIngredientDisplayed()
	{
		base.OnIngredientDisplayed();
		m_HintAnimation.StartAnimation();
	}

	protected override void OnIngredientHidden()
	{
		base.OnIngredientHidden();
		m_HintAnimation.StopAnimation();
	}
}
