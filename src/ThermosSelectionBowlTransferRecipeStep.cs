using System.Security;

/// <summary>
/// Used for soup in the first time user experience.
/// 
/// Recipe step which displays the bowls and tray in infinite mode
/// </summary>
public class ThermosSelectionBowlTransferRecipeStep : BowlTransferRecipeStep 
{
    /// <summary>
    /// Builds the step from its XML element; all parsing is done by BowlTransferRecipeStep.
    /// </summary>
    public ThermosSelectionBowlTransferRecipeStep(SecurityElement child) : base(child)
    {
    }
}
