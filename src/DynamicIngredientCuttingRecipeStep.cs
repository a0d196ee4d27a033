using System;
using System.Security;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Cutting step whose instruction lists the ingredients the player picked, not a fixed text.
/// </summary>
public class DynamicIngredientCuttingRecipeStep : IngredientCuttingRecipeStep
{
	public DynamicIngredientCuttingRecipeStep(SecurityElement child) : base(child) {}

	public override string GetIngredientText()
	{
		string instruction = string.Empty;

		// get a list of the selected ingredients
		List<string> selectedIngredients = m_AddedIngredients.Keys.ToList();

		// for each of the items in the list, get the key that'll be used on the text
		for( int ii = 0; ii < selectedIngredients.Count; ii++)
		{
			// need to format the key, since the ingredients are put into the recipe in the assetName format
			string recipeName = RecipeManager.Instance.Recipe.RecipeName.ToUpper();

			// format the key to success the value for it, including all the string that's in the recipeManager
			string value = BakingEnums.AssetNameToEnum(selectedIngredients[ii]);
			// The key takes the form RECIPENAME_INGREDIENT_VALUE, with the recipe name in upper
			// case.
			string key = string.Format("{0}_{1}{2}", recipeName, "INGREDIENT_", value);

			// now the key can be translated through the localization system and obtain the translated value for it
			string keyTranslated = LocalizationManager.Instance.GetLocalizedString(key);

			// the selected ingredients needs to be put on the instruction step message, now need to determine if they are put on the final string with a comma or not
			string formatStr = ( ii < m_AddedIngredients.Count - 1) ? "{0}{1}, " : "{0}{1}";
			instruction = string.Format(formatStr, instruction, keyTranslated);
		}

		// show the listed ingredients in bold
		return RecipeStep.SetTextToBold(instruction);
	}

	public override string GetInstruction ()
	{
		return GetIngredientText ();
	}
}
