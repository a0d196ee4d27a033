using UnityEngine;

/// <summary>
/// Defines how the improved oven will behave.
/// </summary>
public class ImprovedOven : Oven
{
    // Constants
    protected const float IMPROVED_INCREMENT_PER_TAP = 0.6f;
    /// <summary>
    /// A tap adds 0.6 and removes 0.2 here, against the plain oven's defaults.
    /// </summary>
    protected const float IMPROVED_DECREMENT_PER_TAP = 0.2f;

    /// <summary>
    /// Initializes this appliance parameters.
    /// </summary>
    protected override void InitializeApplianceParameters()
    {
        // No call to the base, so the plain oven's defaults are never applied.
        m_CompletionRatioDecrementStep = IMPROVED_DECREMENT_PER_TAP;
        m_CompletionRatioIncrementStep = IMPROVED_INCREMENT_PER_TAP;
    }
}
