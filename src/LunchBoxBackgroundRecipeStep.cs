using System.Security;

/// <summary>
/// Customization recipe step for the lunchboxes background
/// </summary>
public class LunchBoxBackgroundRecipeStep : LunchBoxCustomizationRecipeStep
{
    /// <summary>
    /// Constructor
    /// </summary>
    public LunchBoxBackgroundRecipeStep(SecurityElement child) : base(child)
    {

    }
}
