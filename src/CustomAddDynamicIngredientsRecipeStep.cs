/*
 * Builds the instruction text for an add-ingredients step as a bold, comma-separated list of
 * localized ingredient names. Each name comes from a key formed from the current recipe name and
 * the ingredient's enum name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;

public class CustomAddDynamicIngredientsRecipeStep : AddDynamicIngredientsRecipeStep
{
	public CustomAddDynamicIngredientsRecipeStep(SecurityElement child)
		: base(child)
	{
	}

	public override string GetIngredientText()
	{
		string instruction = string.Empty;
		List<string> addedIngredients = m_AddedIngredientsForInstructions.Keys.ToList();
		// For two added ingredients this gives "A, B": every entry except the last gets ", " after
		// it. With none, an empty string is made bold.
		for (int i = 0; i < addedIngredients.Count; i++)
		{
			string recipeName = RecipeManager.Instance.Recipe.RecipeName.ToUpper();
			string name = BakingEnums.AssetNameToEnum(addedIngredients[i]);
			// Key shape is RECIPENAME_INGREDIENT_name, with the recipe name upper-cased.
			string key = $"{recipeName}_{"INGREDIENT_"}{name}";
			string localizedString = LocalizationManager.Instance.GetLocalizedString(key);
			string format = ((i >= m_AddedIngredientsForInstructions.Count - 1) ? "{0}{1}" : "{0}{1}, ");
			instruction = string.Format(format, instruction, localizedString);
		}
		return SetTextToBold(instruction);
	}

	public override string GetInstruction()
	{
		return GetIngredientText();
	}
}
