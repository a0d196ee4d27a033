/*
 * Recipe step for the sandwich split, built from an XML element and adding nothing to RecipeStep.
 */
using System.Security;

public class SandwichSplitRecipeStep : RecipeStep
{
    public SandwichSplitRecipeStep(SecurityElement child)
      : base(child)
    {
    }
}
