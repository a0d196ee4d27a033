/*
 * Describes a recipe step that adds either a set number of ingredients or a number within a range.
 * It reads the quantity, unit and count limits from the step's XML element and builds instruction
 * text from the inherited dictionary of added ingredients. LoadStep reads its attributes after the
 * base step has loaded its own, and the read-only properties expose the results. GetInstruction
 * joins the localized names of the added ingredients into one bold line. Ingredient descriptions
 * use only the neutral localized name.
 */
using System.Security;
using System.Collections.Generic;

public class AddDynamicIngredientsRecipeStep : AddIngredientsRecipeStep
{
    /// <summary>
    /// Builds the description from ingredientValue alone: the asset name becomes an enum name,
    /// which fills the inherited neutral key template. The quantity, fraction, bold and display
    /// arguments do not change the result.
    /// </summary>
    override protected string GetUnitIngredientDescription(string ingredientNeutralKey, string ingredientSingularKey, string ingredientPlurialKey, string ingredientValue, float quantity, string fraction, bool setToBold = false, bool displayQuantities = true)
    {
        return LocalizationManager.Instance.GetLocalizedString(string.Format(LOCALIZED_KEY_INGREDIENT_NEUTRAL, BakingEnums.AssetNameToEnum(ingredientValue)));
    }

    public AddDynamicIngredientsRecipeStep(SecurityElement child) : base(child)
	{
     
    }
    //-----------------------------------------------------------------------------------
    #region Constants
    protected const string LOCALIZED_KEY_RECIPE_GENERIC_INGREDIENT_WITHOUT_QUANTITY = "RECIPE_GENERIC_INGREDIENT_WITHOUT_QUANTITY";
    protected const string LOCALIZED_DYNAMIC_INGREDIENT_INSTRUCTION = "SMOOTHIE_DYNAMIC_INGREDIENTS";

    protected const string ATTRIBUTE_INGREDIENT_TYPE = "ingredientType";
    protected const string ATTRIBUTE_INGREDIENT_QUANTITY = "ingredientQuantity";
    protected const string ATTRIBUTE_NB_TO_ADD_INGREDIENTS = "numberToAdd";
    protected const string ATTRIBUTE_MAX_NB_TO_ADD_INGREDIENTS = "maxNumberOfIngredientToAdd";
    protected const string ATTRIBUTE_MIN_NB_TO_ADD_INGREDIENTS = "minNumberOfIngredientToAdd";
    #endregion

    //-----------------------------------------------------------------------------------
    #region Public Methods
    public float IngredientQuantity { get { return m_IngredientQuantity; } }
    public BakingEnums.eIngredientUnit IngredientType { get { return m_IngredientType; } }
    public int NumberToAdd { get { return m_NumberOfIngredientToAdd; } }
    public int MinNumberOfIngredients { get { return m_MinNumberOfIngredients; } }
    public int MaxNumberOfIngredients { get { return m_MaxNumberOfIngredients; } }
    /// <summary>
    /// Stays true unless the element gives a minimum or maximum count without numberToAdd. In that
    /// case MinNumberOfIngredients and MaxNumberOfIngredients hold the range instead of
    /// NumberToAdd.
    /// </summary>
    public bool UseExactNumberOfIngredients { get { return m_UseExactNumberOfIngredients; } }
    #endregion

    //-----------------------------------------------------------------------------------
    #region Private Members
    protected int m_MinNumberOfIngredients;
    protected int m_MaxNumberOfIngredients;
    /// <summary>
    /// These defaults stay when the element omits the attribute: quantity 1, unit UNIT, and -1 for
    /// the count to add. C# runs field initializers before the base constructor, so the defaults
    /// are set before any loading happens.
    /// </summary>
    protected float m_IngredientQuantity = 1.0f;
    protected BakingEnums.eIngredientUnit m_IngredientType = BakingEnums.eIngredientUnit.UNIT;
    protected int m_NumberOfIngredientToAdd = -1;
    private bool m_UseExactNumberOfIngredients = true;
    #endregion

    //-----------------------------------------------------------------------------------
    #region RecipeStep Overrides
    public override string GetInstruction()
    {
        string addedIngredientsString = string.Empty;

        // The counter lets the loop add ", " after every entry except the last, so two ingredients
        // A and B give "A, B" with no trailing separator.
        int i = 0;
        foreach (KeyValuePair<string, RecipeIngredient> ingredient in m_AddedIngredientsForInstructions)
        {
            // Each key is an asset name; it is turned into an enum name and prefixed with
            // INGREDIENT_ to form the localization key.
            addedIngredientsString += LocalizationManager.Instance.GetLocalizedString("INGREDIENT_" + BakingEnums.AssetNameToEnum(ingredient.Key));
            if (i < m_AddedIngredientsForInstructions.Count - 1)
            {
                addedIngredientsString += ", ";
            }
            i++;
        }

        // With no added ingredients the string stays empty and is returned as is, not wrapped in
        // bold markup.
        if (!string.IsNullOrEmpty(addedIngredientsString))
            return RecipeStep.SetTextToBold(addedIngredientsString);

        return string.Empty;
    }

    #endregion
    //-----------------------------------------------------------------------------------
    #region Protected Helpers
    protected override void LoadStep(SecurityElement child)
    {
        // The base step loads first, so the attributes below are read on top of whatever it has
        // already set.
        base.LoadStep(child);

        if (child.Attributes != null)
        {
           
            if (child.Attributes.ContainsKey(ATTRIBUTE_INGREDIENT_QUANTITY))
            {
                // Parsed as float, so a fractional quantity such as 1.5 is accepted.
                m_IngredientQuantity = float.Parse(child.Attribute(ATTRIBUTE_INGREDIENT_QUANTITY), System.Globalization.CultureInfo.InvariantCulture);
            }

            if (child.Attributes.ContainsKey(ATTRIBUTE_INGREDIENT_TYPE))
            {
                // System.Enum.Parse is case-sensitive here and throws when the text is not a
                // member name of eIngredientUnit.
                m_IngredientType = (BakingEnums.eIngredientUnit)System.Enum.Parse(typeof(BakingEnums.eIngredientUnit), child.Attribute(ATTRIBUTE_INGREDIENT_TYPE));
            }
            // Precedence: numberToAdd wins and keeps exact mode. Otherwise a minimum, or failing
            // that a maximum, switches the step to range mode.
            if (child.Attributes.ContainsKey(ATTRIBUTE_NB_TO_ADD_INGREDIENTS))
            {
                // The raw attribute text and the field are passed to GetUserValuesFromConfig, the
                // field by reference, so the value is set there and not here.
                GetUserValuesFromConfig(child.Attribute(ATTRIBUTE_NB_TO_ADD_INGREDIENTS), ref m_NumberOfIngredientToAdd);
            }
            else if (child.Attributes.ContainsKey(ATTRIBUTE_MIN_NB_TO_ADD_INGREDIENTS))
            {
                m_UseExactNumberOfIngredients = false;
                // int.Parse throws when the text is not a whole number.
                m_MinNumberOfIngredients = int.Parse(child.Attribute(ATTRIBUTE_MIN_NB_TO_ADD_INGREDIENTS));

                // A minimum with no maximum gives a range of one value:
                // minNumberOfIngredientToAdd="2" alone gives 2 to 2.
                if (child.Attributes.ContainsKey(ATTRIBUTE_MAX_NB_TO_ADD_INGREDIENTS))
                {
                    GetUserValuesFromConfig(child.Attribute(ATTRIBUTE_MAX_NB_TO_ADD_INGREDIENTS), ref m_MaxNumberOfIngredients);
                }
                else
                    m_MaxNumberOfIngredients = m_MinNumberOfIngredients;
            }
            else if (child.Attributes.ContainsKey(ATTRIBUTE_MAX_NB_TO_ADD_INGREDIENTS))
            {
                // This branch runs only when there is no minimum attribute, so the else below
                // copies the maximum into the minimum and the range holds one value.
                m_UseExactNumberOfIngredients = false;
                GetUserValuesFromConfig(child.Attribute(ATTRIBUTE_MAX_NB_TO_ADD_INGREDIENTS), ref m_MaxNumberOfIngredients);
                if (child.Attributes.ContainsKey(ATTRIBUTE_MIN_NB_TO_ADD_INGREDIENTS))
                {
                    m_MinNumberOfIngredients = int.Parse(child.Attribute(ATTRIBUTE_MIN_NB_TO_ADD_INGREDIENTS));
                }
                else
                    m_MinNumberOfIngredients = m_MaxNumberOfIngredients;
            }
        }
    }
    #endregion

}
