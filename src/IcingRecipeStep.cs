/*
 * A recipe step for icing whose instruction and ingredient text both list the localized names of
 * the added colours, separated by commas and bolded.
 */
using System.Collections.Generic;

public class IcingRecipeStep : RevealingRecipeStep
{
    #region Constants

    protected const string LOCALIZED_KEY_CUSTOM_ICING_COLOR = "INGREDIENT_{0}";
    protected const string LOCALIZED_KEY_CUSTOM_ICING_COLOR_GENERIC = "INGREDIENT_CUSTOM_ICING_COLOR_GENERIC";
	#endregion

	public IcingRecipeStep(System.Security.SecurityElement child) : base(child)
	{
	}
	
	public override string GetInstruction()
	{
        string initialString = string.Empty;
        
        int j = 0;
        foreach(KeyValuePair<string, float> pair in m_AddedItems)
        {
            // The localization key is "INGREDIENT_" followed by the enum form of the asset name. A
            // comma goes after every item except the last, so two items read "A, B".
            initialString += LocalizationManager.Instance.GetLocalizedString(string.Format(LOCALIZED_KEY_CUSTOM_ICING_COLOR, BakingEnums.AssetNameToEnum(pair.Key)));
            if(j < m_AddedItems.Count - 1)
            {
                initialString += ", ";
            }
            j++;
        }
        return SetTextToBold(initialString);
    }

    public override string GetIngredientText()
    {
        return GetIngredientText(m_AddedItems);
    }
	
	/// <summary>
	/// The loop needs a non-null dictionary. The default null cannot be iterated, and an empty
	/// dictionary yields bolded empty text.
	/// </summary>
	public static string GetIngredientText(Dictionary<string, float> icingIngredientsList = null)
    {
   		string initialString = string.Empty;

       int j = 0;
       foreach(KeyValuePair<string, float> pair in icingIngredientsList)
       {
            initialString += LocalizationManager.Instance.GetLocalizedString(string.Format(LOCALIZED_KEY_CUSTOM_ICING_COLOR, BakingEnums.AssetNameToEnum(pair.Key)));
            if(j < icingIngredientsList.Count - 1)
            {
                initialString += ", ";
            }
            j++;
       }
       return SetTextToBold(initialString);
   }
}
