/// <summary>
/// Listener whose ingredient-selection handler deliberately does nothing.
/// </summary>
public class CustomAddDynamicIngredientsListener : CommonRecipeStepListener
{
	protected override void OnIngredientSelected(string ingredientName)
	{
	}
}
