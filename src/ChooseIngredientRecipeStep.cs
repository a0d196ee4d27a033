/*
 * Loads a step in which the user picks one of several ingredients. LoadStep reads each
 * "ingredient" child of the "ingredients" element and skips, with a warning, any name not defined
 * in RecipeManager.Instance.Ingredients. For every other name it stores a RecipeIngredient keyed
 * by that name, which the view reads to build its choices.
 */
using System.Collections.Generic;
using System.Security;
using System.Collections;
using static BakingEnums;
using TelraTia.Extensions;

/// <summary>
/// This recipe steps defines a recipe step where there is several ingredient and the user need to chooses one of them.
/// </summary>
public class ChooseIngredientRecipeStep : RecipeStep
{
    #region Members
    protected Dictionary<string, RecipeIngredient> m_ToChooseIngredients = new Dictionary<string, RecipeIngredient>();
    #endregion

    #region Constuctor
    public ChooseIngredientRecipeStep(SecurityElement child) : base(child)
    {

    }
    #endregion

    #region Accessors
    public Dictionary<string, RecipeIngredient> ToChooseIngredientsList
    {
        get
        {
            return m_ToChooseIngredients;
        }
    }
    #endregion

    #region RecipeStep members
    protected override void LoadStep(SecurityElement child)
    {
        base.LoadStep(child);

        // The step element must contain an "ingredients" child, because the result is used
        // directly on the next line.
        SecurityElement ingredientsElement = child.SearchForChildByTag("ingredients");
        ArrayList ingredientNodeList = ingredientsElement.GetElementsByTagName("ingredient");

        if (ingredientNodeList != null)
        {
            // parse the ingredients
            foreach (SecurityElement ingredientElement in ingredientNodeList)
            {
                string name = ingredientElement.Attribute(TELEMETRY_METHOD_NAME_ATTRIBUTE);
                SecurityElement quantityElement = ingredientElement.SearchForChildByTag("quantity");
                string quantity = quantityElement.Attribute("value");
                string unitStr = quantityElement.Attribute("type");

                if (!RecipeManager.Instance.Ingredients.ContainsKey(name))
                {
                    UnityEngine.Debug.LogWarning("Can't load the ingredient " + name + ". It isn't defined.");
                    continue;
                }

                // Enum.Parse here is case-sensitive, so the unit text must match an
                // eIngredientUnit name exactly, or loading throws.
                eIngredientUnit unit = (eIngredientUnit)System.Enum.Parse(typeof(eIngredientUnit), unitStr);
                RecipeIngredient item = new RecipeIngredient(name, quantity, unit);
                // Dictionary.Add throws on a repeated name, so each ingredient may appear only
                // once per step.
                ToChooseIngredientsList.Add(name, item);
            }
        }
        else
        {
            UnityEngine.Debug.LogError(" No ingredients in this recipe ");
        }
    }
    #endregion
}
