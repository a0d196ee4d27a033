using System.Security;

/// <summary>
/// Field test class used to store parameters for the assembling bread step.
/// Note: since it is a fieldtest score we won't add unity doc for it.
/// </summary>
public class BreadAssemblingRecipeStep : AssemblingRecipeStep
{
    /// <summary>
    /// Initializes a new instance of the <see cref="BreadAssemblingRecipeStep"/> class. Used when reading from the recipes.xml file.
    /// </summary>
    /// <param name="child">Child.</param>
    public BreadAssemblingRecipeStep(SecurityElement child) : base(child)
    {
    }
}
