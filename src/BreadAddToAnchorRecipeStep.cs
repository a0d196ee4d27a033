using System.Security;

/// <summary>
/// Field Test class used to store parameters for the bread add to anchor.
/// Note: since it is a field test score we won't add unity doc for it.
/// </summary>
public class BreadAddToAnchorRecipeStep : AddToAnchorsRecipeStep
{
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="BreadAddToAnchorRecipeStep"/> class. Used when reading from the recipes.xml file.
    /// </summary>
    /// <param name="child">Child.</param>
    public BreadAddToAnchorRecipeStep(SecurityElement child) : base(child)
    {
    }   

    #endregion
}
