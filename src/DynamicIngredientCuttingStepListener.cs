using UnityEngine;

public class DynamicIngredientCuttingStepListener : CommonRecipeStepListener
{
	/// <summary>
	/// Events only matter when a stepView is given.
	/// </summary>
	public override void OnRecipeStepEvent<T>(RecipeStepView<T> stepView, T recipeStep, string eventName, object parameter)
	{
		base.OnRecipeStepEvent(stepView, recipeStep, eventName, parameter);

		// Is the stepView instantiated in the parameter?
		if (stepView != null)
		{
			switch (eventName)
			{
				// the user selected an ingredient to be cutted
				case "ON_ITEM_ADDED":
					OnIngredientSelection();
					break;
					
					//the users started to cut an ingredient
				case "ON_SLICING":
					OnSlicingStart();
					break;
			}
		}
	}


	protected override void OnIngredientSelected(string ingredientName)
	{
	}
	
	private void OnIngredientSelection()
	{
	}
	
	private void OnSlicingStart()
	{
	}
}
