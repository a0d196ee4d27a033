/*
 * Lunch box food transfer step data, built from its XML element with nothing added to the base
 * step.
 */
using System.Security;
public class LunchBoxFoodTransferRecipeStep : RecipeStep
{
    public LunchBoxFoodTransferRecipeStep(SecurityElement child) : base(child)
    {
        
    }
}
