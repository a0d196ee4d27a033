/*
 * Describes a recipe step that asks the player to add food coloring drops. LoadStep reads an
 * instruction key, an ingredient key and a required drop count from the step's XML attributes. The
 * text methods turn those keys and the items recorded in AddedItems into localized strings.
 * GetInstruction and GetSelectedItemText treat the first added key as the chosen coloring, so both
 * return empty text until something has been added. GetIngredientText lists every added item
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Security;
using UnityEngine;

using TelraTia.Extensions;

/**
 * Defines an AddFoodColoring instructionStep
 */
public class AddFoodColoringRecipeStep : RecipeStep
{
	private const string LOCALIZED_KEY_INSTRUCTION_FOOD_COLORING    = "{0}";
	public const string FOOD_COLORING_INSTRUCTION_TAG				= "foodColoringInstruction";
    public const string FOOD_COLORING_INGREDIENT_TAG                = "foodColoringIngredient";
    public const string NUMBER_OF_REQUIRED_DROPS_TAG                = "requiredDrops";

    protected string m_FoodColoringInstruction;
    protected string m_FoodColoringIngredient;
	/// <summary>
	/// Stays 0 when the attribute is absent, and is compared against the drops added so far.
	/// </summary>
	protected int    m_NumberOfRequiredDrops;
	
	public AddFoodColoringRecipeStep(SecurityElement child) : base(child) {}

	public int NumberOfRequiredDrops
	{
		get { return m_NumberOfRequiredDrops; }
	}

    /**
    * Reads xml node and fills in parameters
    */
	protected override void LoadStep(SecurityElement child)
	{
		base.LoadStep(child);
		
		// load various attributes
		if (child != null)
		{
			// Each attribute is optional; a missing one leaves its field at the default value
			// (null or 0).
			if (child.Attributes.Contains(FOOD_COLORING_INSTRUCTION_TAG))
			{
				m_FoodColoringInstruction = child.Attribute(FOOD_COLORING_INSTRUCTION_TAG);
			}
			if (child.Attributes.Contains(FOOD_COLORING_INGREDIENT_TAG))
			{
				m_FoodColoringIngredient = child.Attribute(FOOD_COLORING_INGREDIENT_TAG);
			}
			if (child.Attributes.Contains(NUMBER_OF_REQUIRED_DROPS_TAG))
			{
				// Int32.Parse throws a FormatException when the attribute is not an integer.
				m_NumberOfRequiredDrops = Int32.Parse(child.Attribute(NUMBER_OF_REQUIRED_DROPS_TAG));
			}
        }
	}
	
    /**
    * Retrieves localized instruction
    */
	public override string GetInstruction()
	{
        string instruction = String.Empty;
	    // Both a selected coloring and an instruction key are required; otherwise an empty string
	    // is returned.
	    if (!String.IsNullOrEmpty(GetFoodColoringName()) && !String.IsNullOrEmpty(m_FoodColoringInstruction))
        {
		    instruction = LocalizationManager.Instance.GetLocalizedString(m_FoodColoringInstruction);
		    // The localized instruction acts as a format string, and its {0} placeholder receives
		    // the bold, localized name of the selected coloring.
		    instruction = string.Format(instruction, SetTextToBold(GetSelectedItemText()));
	    }
		
		return instruction;
	}

    /**
    * Retrieves localized ingredient text
    */
    public override string GetIngredientText()
    {
        string ingredientText = String.Empty;

        int counter = 0;

        // Worked example: with added items "red" and "blue", this builds "<red>, <blue>". The
        // counter puts commas only between items. The whole list is then bolded and inserted into
        // the localized ingredient template.
        if (!String.IsNullOrEmpty(m_FoodColoringIngredient) && m_AddedItems.Count > 0)
        {
            foreach (KeyValuePair<string,float> addedItem in m_AddedItems)
            {
                ingredientText += LocalizationManager.Instance.GetLocalizedString(BakingEnums.AssetNameToEnum(addedItem.Key));
                counter++;
                if (counter < m_AddedItems.Count)
                {
                    ingredientText += ", ";
                }
            }

            ingredientText = SetTextToBold(ingredientText);
            ingredientText = string.Format(LocalizationManager.Instance.GetLocalizedString(m_FoodColoringIngredient), ingredientText);
        }

        if (!String.IsNullOrEmpty(ingredientText))
        {
            // The bullet prefix is added only when there is text, so an empty result stays empty.
            ingredientText = "• " + ingredientText;
        }

        return ingredientText;
    }
    

    /**
     * Get localized text corresponding the selected item
     */
    public string GetSelectedItemText()
    {
        string foodColoringName = GetFoodColoringName();
        if (!String.IsNullOrEmpty(foodColoringName))
        {
            return LocalizationManager.Instance.GetLocalizedString(BakingEnums.AssetNameToEnum(foodColoringName));
        }
        return String.Empty;
    }

    /**
     * Retrieves addedIngredient
     * There should be only one occurence
     * @return FoodColoringName, first occurence 
     */
    private string GetFoodColoringName()
    {
        // Returns the first key that the enumeration yields, or null when nothing has been added
        // yet.
        foreach(string key in AddedItems.Keys)
        {
            return key;
        }

        return null;
    }
}
