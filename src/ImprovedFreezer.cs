using UnityEngine;
using System.Security;

/**
 * This class represents a Baking freezer.
 * The Improved Freezer freezes an ice cream in the game faster than a normal freezer.
 */
public class ImprovedFreezer : Freezer
{
    protected const float IMPROVED_INCREMENT_PER_TAP            = 0.6f;
    protected const float IMPROVED_DECREMENT_PER_TAP            = 0.2f;

    /// <summary>
    /// This replaces the base parameters without calling the base method. Each step adds 0.6 to the
    /// completion ratio and removes 0.2.
    /// </summary>
    protected override void InitializeApplianceParameters()
    {
        m_CompletionRatioDecrementStep = IMPROVED_DECREMENT_PER_TAP;
        m_CompletionRatioIncrementStep = IMPROVED_INCREMENT_PER_TAP;
    }
}
