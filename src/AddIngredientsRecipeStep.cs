/*
 * Parses an add-ingredients step from its XML element and turns the ingredients into localized
 * text. LoadStep fills m_ToAddIngredients, the ingredients the step asks for, from the
 * "ingredients" child. AddIngredientsForStep records what the player actually adds in
 * m_AddedIngredientsForInstructions, merging entries of the same type. GetIngredientText and
 * GetInstruction build their sentences from that added map, never from the required one. The
 * description helpers choose localization keys by unit, by quantity and by whether quantities are
 * shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System;
using TelraTia.Extensions;

/// <summary>
/// Recipe Step controller for steps where the player has to add ingredients.
/// </summary>
public class AddIngredientsRecipeStep : RecipeStep
{
	//-------------------------------------------------------------------------
	#region localizationKeys
	//-------------------------------------------------------------------------
	protected const string LOCALIZED_KEY_INGREDIENT_NEUTRAL					= "INGREDIENT_{0}";
	/// <summary>
	/// Filled with the asset name's enum form; a quantity above 1 picks this key, any other
	/// quantity picks the singular key.
	/// </summary>
	protected const string LOCALIZED_KEY_INGREDIENT_PLURIAL					= "INGREDIENT_{0}_PLURIAL";
	protected const string LOCALIZED_KEY_INGREDIENT_SINGULAR				= "INGREDIENT_{0}_SINGULAR";
	
	/// <summary>
	/// Format string that takes the fraction text first and the localized ingredient name second.
	/// </summary>
	protected const string LOCALIZED_KEY_RECIPE_INGREDIENT_BY_UNIT			= "RECIPE_INGREDIENT_BY_UNIT";
	protected const string LOCALIZED_KEY_RECIPE_GENERIC_INGREDIENT			= "RECIPE_GENERIC_INGREDIENT";

	/// <summary>
	/// Filled with the unit enum's name rather than an ingredient name, so that unit words such as
	/// a plural unit get their own entries.
	/// </summary>
	protected const string LOCALIZED_KEY_INGREDIENT_UNIT_PLURIAL			= "INGREDIENT_{0}_PLURIAL";
	protected const string LOCALIZED_KEY_INGREDIENT_UNIT_SINGULAR			= "INGREDIENT_{0}_SINGULAR";
	
	/// <summary>
	/// Format string with a single slot for the ingredient name, used whenever quantities are
	/// hidden.
	/// </summary>
	protected const string LOCALIZED_KEY_RECIPE_INGREDIENT_WITHOUT_QUANTITIES = "RECIPE_GENERIC_INGREDIENT_WITHOUT_QUANTITIES";
	#endregion
	//-------------------------------------------------------------------------

	protected const string ATTRIBUTE_SET_INSTRUCTIONS_BOLD					= "setInstructionBold";
	protected const string INGREDIENT_SPECIFIC_PATH_ATTRIBUTE				= "prefabPath";

	//-------------------------------------------------------------------------
	protected bool m_SetInstructionBold										= false;
	/// <summary>
	/// Keyed by ingredient name; an ingredient that is not a single item keeps one merged entry,
	/// while a single-item ingredient gets one entry per XML element.
	/// </summary>
	protected Dictionary<string, List<RecipeIngredient>> m_ToAddIngredients	= new Dictionary<string, List<RecipeIngredient>>();
	/// <summary>
	/// Keyed by ingredient type and holds at most one entry per type, with the quantities summed.
	/// </summary>
	protected Dictionary<string, RecipeIngredient> m_AddedIngredientsForInstructions = new Dictionary<string, RecipeIngredient>();
	protected string		m_IngredientPrefabPath = string.Empty;
	//-------------------------------------------------------------------------

	//-------------------------------------------------------------------------
	public AddIngredientsRecipeStep(SecurityElement child) : base(child) { }
	//-------------------------------------------------------------------------
	
	//-------------------------------------------------------------------------
	#region Properties
	//-------------------------------------------------------------------------
	public Dictionary<string, List<RecipeIngredient>> ToAddIngredientsList
	{
		get
		{
			return m_ToAddIngredients;
		}
	}
	
	public Dictionary<string, RecipeIngredient> AddedIngredientsForInstruction
	{
		get
		{
			return m_AddedIngredientsForInstructions;
		}
	}

	public string IngredientPrefabPath
	{
		get
		{
			return m_IngredientPrefabPath;
		}
	}
	#endregion
	//-------------------------------------------------------------------------

	/// <summary>
	/// Adds the ingredients for step.
	/// </summary>
	/// <param name="type">Ingredient type.</param>
	/// <param name="quantity">Quantity.</param>
	/// <param name="unit">Unit.</param>
	public virtual void AddIngredientsForStep(string type, float quantity, BakingEnums.eIngredientUnit unit)
	{
		// Runs before the unit check, so a quantity with a mismatched unit still reaches AddItem
		// even though the map below is left unchanged.
		AddItem(type, quantity);

		if(!m_AddedIngredientsForInstructions.ContainsKey(type))
		{
			RecipeIngredient recipeIngredient = new RecipeIngredient(type, quantity, unit);
			m_AddedIngredientsForInstructions.Add(type, recipeIngredient);
		}
		else if(m_AddedIngredientsForInstructions[type].QuantityUnit == unit)
		{
			RecipeIngredient recipeIngredient	= m_AddedIngredientsForInstructions[type];
			recipeIngredient.AddQuantity(quantity);
			// Writes the entry back into the dictionary, which keeps the sum stored even if
			// RecipeIngredient is a value type.
			m_AddedIngredientsForInstructions[type]	= recipeIngredient;
		}
		else
		{
			Debug.LogError("Trying to add a different unit to an already added ingredient");
		}
	}
	
	/// <summary>
	/// Gets the"added" ingredients for this step.
	/// NOTE: 'Added' because we have the to add" ingredients which are just "required" ingredients.
	/// </summary>
	/// <returns>The ingredients.</returns>
	public override string GetIngredientText()
	{
		return GetIngredientText(m_AddedIngredientsForInstructions);
	}

	/// <summary>
	/// Joins the localized names in dictionary order, e.g. three entries give "A, B, C": a comma
	/// follows every entry except the last, and quantities are ignored. An empty map gives an empty
	/// string, which is still passed to SetTextToBold.
	/// </summary>
	public static string GetIngredientText(Dictionary<string, RecipeIngredient> addedItems) {
		string sentence = string.Empty;
		int i = 0;
		foreach(KeyValuePair<string, RecipeIngredient> entry in addedItems)
		{
			sentence += LocalizationManager.Instance.GetLocalizedString("INGREDIENT_" + BakingEnums.AssetNameToEnum(entry.Key));
			i++;
			if(i < addedItems.Count)
			{
				sentence += ", ";
			}
		}
		return RecipeStep.SetTextToBold(sentence);
	}
	
	/// <summary>
	/// Builds one "- description" line per ingredient, each followed by a line holding only "/",
	/// with quantities included only when displayQuantities is set.
	/// </summary>
	public string GetNonIngredient(Dictionary<string, RecipeIngredient> addedIngredients, bool displayQuantities)
	{
		string ingredients = string.Empty;
		foreach(RecipeIngredient ingredient in addedIngredients.Values)
		{
			string ingredientValue = GetIngredientDescription(LOCALIZED_KEY_INGREDIENT_NEUTRAL, LOCALIZED_KEY_INGREDIENT_SINGULAR, LOCALIZED_KEY_INGREDIENT_PLURIAL,
			                                                  ingredient.IngredientType, ingredient.Quantity, ingredient.QuantityUnit,
			                                                  ingredient.Fraction, displayQuantities);
			ingredients += string.Format("- {0}\n/\n", ingredientValue);
		}
		return ingredients;
	}

	/// <summary>
	/// Gets the instruction for this step.
	/// </summary>
	/// <returns>The instruction.</returns>
	public override string GetInstruction()
	{
		// Uses the same comma join as GetIngredientText, but bold is applied only when the step's
		// setInstructionBold attribute is true.
		string instruction						= string.Empty;
		
		int index								= 0;
		foreach(KeyValuePair<string, RecipeIngredient> entry in m_AddedIngredientsForInstructions)
		{
			instruction							+= LocalizationManager.Instance.GetLocalizedString("INGREDIENT_" + BakingEnums.AssetNameToEnum(entry.Key));
			if(index < m_AddedIngredientsForInstructions.Count - 1)
			{
				instruction						+= ", ";
			}
			index++;
		}

		if(m_SetInstructionBold) {
			instruction = SetTextToBold(instruction);
		}
		
		return instruction;
	}
	
	/// <summary>
	/// Loads the step.
	/// </summary>
	/// <param name="child">Child.</param>
	protected override void LoadStep(SecurityElement child)
	{
		base.LoadStep(child);
		
		if(child.Attributes != null)
		{
			if(child.Attributes.ContainsKey(SCENE_SETUP_INDEX_ATTRIBUTE_KEY))
			{
				string index						= child.Attribute(SCENE_SETUP_INDEX_ATTRIBUTE_KEY);
				// If the attribute is not a valid integer, TryParse sets m_SceneSetupIndex to 0.
				int.TryParse(index, out m_SceneSetupIndex);
			}

			if(child.Attributes.ContainsKey(ATTRIBUTE_SET_INSTRUCTIONS_BOLD)) {
				// bool.Parse accepts only "true" or "false" (case-insensitive) and throws on any
				// other value.
				m_SetInstructionBold				= bool.Parse(child.Attribute(ATTRIBUTE_SET_INSTRUCTIONS_BOLD));
			}

			if(child.Attributes.ContainsKey(INGREDIENT_SPECIFIC_PATH_ATTRIBUTE)) {
				m_IngredientPrefabPath				= child.Attribute(INGREDIENT_SPECIFIC_PATH_ATTRIBUTE);
			}
		}
		
		SecurityElement ingredientsChild			= child.SearchForChildByTag("ingredients");
		if(ingredientsChild != null)
		{
			ArrayList ingredientList				= ingredientsChild.GetElementsByTagName("ingredient");
			if(ingredientList != null)
			{
				foreach(SecurityElement ingredient in ingredientList)
				{
					// The ingredient name is read from the attribute named by
					// TELEMETRY_METHOD_NAME_ATTRIBUTE, and it must be a key in RecipeManager's
					// ingredient table.
					string name							= ingredient.Attribute(TELEMETRY_METHOD_NAME_ATTRIBUTE);
					SecurityElement quantityChild		= ingredient.SearchForChildByTag("quantity");
					string value						= quantityChild.Attribute("value");
					string type							= quantityChild.Attribute("type");
					
					if(!RecipeManager.Instance.Ingredients.ContainsKey(name))
					{
						Debug.LogWarning("Can't load the ingredient " + name + ". It isn't defined.");
					}
					else
					{
						// Enum.Parse throws when the quantity "type" text is not an
						// eIngredientUnit name.
						BakingEnums.eIngredientUnit eIngredientUnit = (BakingEnums.eIngredientUnit)Enum.Parse(typeof(BakingEnums.eIngredientUnit), type);
						RecipeIngredient recipeIngredient		= new RecipeIngredient(name, value, eIngredientUnit);
						// A repeated name for a non-single-item ingredient adds to the first
						// stored entry, e.g. quantities 1 and 2 become a single entry of 3. Two
						// elements of a single-item ingredient instead leave a list of two
						// entries.
						if(m_ToAddIngredients.ContainsKey(name) && !RecipeManager.Instance.Ingredients[name].IsSingleItem)
						{
							m_ToAddIngredients[name][0].AddQuantity(recipeIngredient.Quantity);
						}
						else
						{
							if(!m_ToAddIngredients.ContainsKey(name))
							{
								m_ToAddIngredients.Add(name, new List<RecipeIngredient>());
							}
							m_ToAddIngredients[name].Add(recipeIngredient);
						}
					}
				}
			}
			else
			{
				Debug.LogError(" No ingredients in this recipe ");
			}
		}
	}
	
	/// <summary>
	/// Gets the ingredient quantity.
	/// </summary>
	/// <returns>The ingredient quantity.</returns>
	/// <param name="ingredientNeutralKey">Neutral key.</param>
	/// <param name="ingredientSingularKey">Singular key.</param>
	/// <param name="ingredientPlurialKey">Plurial key.</param>
	/// <param name="ingredientValue">Ingredient value.</param>
	/// <param name="quantity">Quantity.</param>
	/// <param name="unit">Unit.</param>
	/// <param name="fraction">Fraction.</param>
	protected virtual string GetIngredientDescription(string ingredientNeutralKey, string ingredientSingularKey, string ingredientPlurialKey,
		string ingredientValue, float quantity, BakingEnums.eIngredientUnit unit, string fraction, bool displayQuantities, bool setToBold = false)
	{
		// UNIT ingredients are counted items and use the fraction text beside a singular or plural
		// name. Every other unit is a measure, described as quantity, unit word and ingredient.
		if(unit == BakingEnums.eIngredientUnit.UNIT)
		{
			return GetUnitIngredientDescription(ingredientNeutralKey, ingredientSingularKey, ingredientPlurialKey,
				ingredientValue, quantity, fraction, displayQuantities, setToBold);
		}
		else
		{
			return GetNonUnitIngredientDescription(ingredientNeutralKey, ingredientSingularKey, ingredientPlurialKey,
				ingredientValue, quantity, unit, fraction, displayQuantities, setToBold);
		}
	}
	
	/// <summary>
	/// Gets the unit ingredient quantity. (i.e. 3 Eggs)
	/// </summary>
	/// <returns>The unit ingredient quantity.</returns>
	/// <param name="ingredientNeutralKey">Neutral key.</param>
	/// <param name="ingredientSingularKey">Singular key.</param>
	/// <param name="ingredientPlurialKey">Plurial key.</param>
	/// <param name="ingredientValue">Ingredient value.</param>
	/// <param name="quantity">Quantity.</param>
	/// <param name="fraction">Fraction.</param>
	protected virtual string GetUnitIngredientDescription(string ingredientNeutralKey, string ingredientSingularKey, string ingredientPlurialKey,
		string ingredientValue, float quantity, string fraction, bool displayQuantities, bool setToBold = false)
	{
		string value				= string.Empty;
		string localizationKey		= string.Empty;
		
		if(displayQuantities)
		{
			// Only quantities above 1 take the plural key, so 0, 0.5 and 1 all use the singular
			// form.
			if(quantity > 1)
			{
				value				= LocalizationManager.Instance.GetLocalizedString(string.Format(ingredientPlurialKey, BakingEnums.AssetNameToEnum(ingredientValue)));
			}
			else
			{
				value				= LocalizationManager.Instance.GetLocalizedString(string.Format(ingredientSingularKey, BakingEnums.AssetNameToEnum(ingredientValue)));
			}
			
			if(setToBold) {
				value				= SetTextToBold(value);
			}

			localizationKey			= LOCALIZED_KEY_RECIPE_INGREDIENT_BY_UNIT;
			// The caller's fraction string is shown here; the float quantity only decides between
			// singular and plural.
			return string.Format(LocalizationManager.Instance.GetLocalizedString(localizationKey), fraction, value);
		}
		else
		{
			string ingredientKey	= BakingEnums.AssetNameToEnum(ingredientValue);
			value					= LocalizationManager.Instance.GetLocalizedString(string.Format(ingredientNeutralKey, ingredientKey));
			if(setToBold) {
				value				= SetTextToBold(value);
			}
			localizationKey			= LOCALIZED_KEY_RECIPE_INGREDIENT_WITHOUT_QUANTITIES;
			return string.Format(LocalizationManager.Instance.GetLocalizedString(localizationKey), value);
		}	
	}
	
	/// <summary>
	/// Gets the non unit ingredient quantity. (i.e. 3 cups of sugar)
	/// </summary>
	/// <returns>The non unit ingredient quantity.</returns>
	/// <param name="ingredientNeutralKey">Neutral key.</param>
	/// <param name="ingredientSingularKey">Singular key.</param>
	/// <param name="ingredientPlurialKey">Plurial key.</param>
	/// <param name="ingredientValue">Ingredient value.</param>
	/// <param name="quantity">Quantity.</param>
	/// <param name="unit">Unit.</param>
	/// <param name="fraction">Fraction.</param>
	protected virtual string GetNonUnitIngredientDescription(string ingredientNeutralKey, string ingredientSingularKey, string ingredientPlurialKey,
		string ingredientValue, float quantity, BakingEnums.eIngredientUnit unit, string fraction, bool displayQuantities, bool setToBold = false)
	{
		string ingredientKey		= BakingEnums.AssetNameToEnum(ingredientValue);
		// The ingredient name always uses the neutral key, so only the unit word changes between
		// singular and plural.
		string value				= LocalizationManager.Instance.GetLocalizedString(string.Format(ingredientNeutralKey, ingredientKey));
		if(setToBold) {
			value					= SetTextToBold(value);
		}

		string specialUnit			= string.Empty;
		string localizationKey		= string.Empty;
		
		if(displayQuantities)
		{
			localizationKey			= LOCALIZED_KEY_RECIPE_GENERIC_INGREDIENT;
			
			if(quantity > 1)
			{
				specialUnit			= LocalizationManager.Instance.GetLocalizedString(string.Format(LOCALIZED_KEY_INGREDIENT_UNIT_PLURIAL, unit.ToString()));
			}
			else
			{
				specialUnit			= LocalizationManager.Instance.GetLocalizedString(string.Format(LOCALIZED_KEY_INGREDIENT_UNIT_SINGULAR, unit.ToString()));
			}
			
			// Here the float itself is converted for display, e.g. quantity 2 with a plural unit
			// fills the slots with the converted 2, the plural unit word and the neutral
			// ingredient name.
			return string.Format(LocalizationManager.Instance.GetLocalizedString(localizationKey), BakingUtils.ConvertFloatToFraction(quantity), specialUnit, value);
		}
		else
		{
			localizationKey			= LOCALIZED_KEY_RECIPE_INGREDIENT_WITHOUT_QUANTITIES;
			return string.Format(LocalizationManager.Instance.GetLocalizedString(localizationKey), value);
		}
	}
}
