/*
 * Spoon transfer step data, built from its XML element with nothing added to the base step.
 */
using System.Security;
using UnityEngine;
public class SpoonTransferRecipeStep : RecipeStep
{
    public SpoonTransferRecipeStep(SecurityElement child) : base(child)
    {
        
    }
}
