/*
 * A cutting recipe step that reads optional attributes from its step element and builds up the
 * ingredients to add, keyed by type. LoadStep overrides a field only when its attribute is
 * present. Otherwise the defaults below hold: -1 for both counts, dropping on, sliding off, the
 * default droppable path, and adding to the step on. Repeated calls to AddIngredientsForStep merge
 * by type. The instruction and ingredient text both list the localized names, separated by commas
 * and bolded.
 */
using System;
using System.Collections.Generic;

public class IngredientCuttingRecipeStep : RecipeStep
{
	#region Constants
    protected const string ATTRIBUTE_MAX_NB_TO_ADD_INGREDIENTS = "maxNumberOfIngredientToAdd";
    protected const string ATTRIBUTE_MIN_NB_TO_ADD_INGREDIENTS = "minNumberOfIngredientToAdd";
    protected const string ATTRIBUTE_WILL_DROP = "willDrop";
    protected const string ATTRIBUTE_WILL_SLIDE = "willSlide";
    protected const string DROPPABLE_PATH = "droppablePath";
    protected const string ADD_INGREDIENTS_TO_STEP = "addIngredientsToStep";
    #endregion

    #region Members
    protected bool m_WillSlide = false;
    
    protected Dictionary<string, RecipeIngredient> m_AddedIngredients = new Dictionary<string, RecipeIngredient>();

    /// <summary>
    /// -1 means the attribute was absent; nothing in this class interprets that value.
    /// </summary>
    protected int m_MaxNumberOfIngredientToAdd = - 1;
    protected int m_MinNumberOfIngredientToAdd = -1;
	
	protected bool m_WillDrop = true;
    
    protected string m_DroppablePath = "IngredientObject/Droppable";
    protected bool m_AddIngredientsToStep = true;
	#endregion
    
    public Dictionary<string, RecipeIngredient> AddedIngredients
    {
        get { return m_AddedIngredients; }
    }

    public int MaxNbIngredientsToAdd
    {
        get { return m_MaxNumberOfIngredientToAdd; }
    }

    public int MinNbIngredientsToAdd
    {
        get { return m_MinNumberOfIngredientToAdd; }
    }

	public bool WillDrop
	{
		get { return m_WillDrop; }
	}

    public bool WillSlide
    {
        get { return m_WillSlide; }
    }

    public string DroppablePath
    {
        get { return m_DroppablePath; }
    }

    public bool AddIngredientsToStep
    {
        get { return m_AddIngredientsToStep; }
    }

    public IngredientCuttingRecipeStep(System.Security.SecurityElement child) : base(child)
	{
	}

    public virtual void AddIngredientsForStep(string type, float quantity, BakingEnums.eIngredientUnit unit)
    {
        // Same type and same unit add up, so 2 then 3 gives 5. Same type with another unit logs an
        // error and leaves the entry unchanged.
        if (!m_AddedIngredients.ContainsKey(type))
        {
            RecipeIngredient recipeIngredient = new RecipeIngredient(type, quantity, unit);
            m_AddedIngredients.Add(type, recipeIngredient);
        }
        else if (m_AddedIngredients[type].QuantityUnit == unit)
        {
            m_AddedIngredients[type].Quantity += quantity;
        }
        else
        {
            UnityEngine.Debug.LogError("Trying to add a different unit to an already added ingredient");
        }
    }
    
    protected override void LoadStep(System.Security.SecurityElement child)
    {
        base.LoadStep(child);
        
        // An element with no attributes keeps every default.
        if (child.Attributes != null)
        {
            if (child.Attributes.ContainsKey(ATTRIBUTE_MAX_NB_TO_ADD_INGREDIENTS))
            {
                // The maximum goes through GetUserValuesFromConfig by ref, while the minimum is
                // parsed directly with int.Parse, which throws on non-integer text.
                GetUserValuesFromConfig(child.Attribute(ATTRIBUTE_MAX_NB_TO_ADD_INGREDIENTS), ref m_MaxNumberOfIngredientToAdd);
            }

            if (child.Attributes.ContainsKey(ATTRIBUTE_MIN_NB_TO_ADD_INGREDIENTS))
            {
                m_MinNumberOfIngredientToAdd = int.Parse(child.Attribute(ATTRIBUTE_MIN_NB_TO_ADD_INGREDIENTS));
            }

	        if (child.Attributes.ContainsKey(ATTRIBUTE_WILL_DROP))
	        {
		        // bool.Parse accepts "true" or "false" in any letter case and throws on anything
		        // else; the same holds for the slide and add-to-step flags.
		        m_WillDrop = bool.Parse(child.Attribute(ATTRIBUTE_WILL_DROP));
	        }

            if (child.Attributes.ContainsKey(ATTRIBUTE_WILL_SLIDE))
            {
                m_WillSlide = bool.Parse(child.Attribute(ATTRIBUTE_WILL_SLIDE));
            }

            if (child.Attributes.ContainsKey(DROPPABLE_PATH))
            {
                m_DroppablePath = child.Attribute(DROPPABLE_PATH);
            }

            if (child.Attributes.ContainsKey(ADD_INGREDIENTS_TO_STEP))
            {
                m_AddIngredientsToStep = bool.Parse(child.Attribute(ADD_INGREDIENTS_TO_STEP));
            }
        }
    }
    
    public override string GetIngredientText()
    {
        return GetIngredientText(m_AddedIngredients);
    }
    
    public static string GetIngredientText(Dictionary<string, RecipeIngredient> addedItems)
    {
        string initialString = string.Empty;
        
        int j = 0;
        foreach (KeyValuePair<string, RecipeIngredient> pair in addedItems)
        {
            initialString += LocalizationManager.Instance.GetLocalizedString("INGREDIENT_" + BakingEnums.AssetNameToEnum(pair.Key));
            // The counter is incremented before the comparison, so a comma follows every name
            // except the last. Three items give j = 1, 2, 3, with commas after the first two, the
            // same result as GetInstruction.
            j++;
            if (j < addedItems.Count)
            {
                initialString += ", ";
            }
        }
        
        return SetTextToBold(initialString);
    }
    
    public override string GetInstruction()
    {
        string initialString = string.Empty;
        
        int j = 0;
        foreach(KeyValuePair<string, RecipeIngredient> pair in m_AddedIngredients)
        { 
            initialString += LocalizationManager.Instance.GetLocalizedString("INGREDIENT_" + BakingEnums.AssetNameToEnum(pair.Key));
            if(j < m_AddedIngredients.Count - 1)
            {
                initialString += ", ";
            }
            
            j++;
        }
        
        return SetTextToBold(initialString);
    }
}
