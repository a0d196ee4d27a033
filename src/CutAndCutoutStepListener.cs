/*
 * Listener for cut-and-cutout steps that passes step events to the common handler and ignores
 * ingredient selection.
 */
using UnityEngine;

public class CutAndCutoutStepListener : CommonRecipeStepListener
{
	public override void OnRecipeStepEvent<T>(RecipeStepView<T> stepView, T recipeStep, string eventName, object parameter)
	{
		base.OnRecipeStepEvent(stepView, recipeStep, eventName, parameter);
	}

	protected override void OnIngredientSelected(string ingredientName)
	{
	}
}
