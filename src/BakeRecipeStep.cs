using System.Security;

/// <summary>
/// Bake recipe step.
/// </summary>
public class BakeRecipeStep : RecipeStep
{
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="child">XML element.</param>
    public BakeRecipeStep(SecurityElement child) : base(child) { }
}
