using System.Security;

/// <summary>
/// Customization recipe step
/// </summary>
public class LunchBoxCustomizationRecipeStep : RecipeStep
{    
    // =============================================================================
    // PROTECTED
    // =============================================================================

    // Attributes
    protected const string ATTRIBUTE_USE_FULL_LUNCH_BOX_VIEW = "useFullLunchBoxView";
    /// <summary>
    /// Both attributes are optional and default to false when absent.
    /// </summary>
    protected const string ATTRIBUTE_TAKE_SCREENSHOTS = "takeScreenshotsOnStepEnd";

    // Should we use the full lunchbox view
    private bool m_UseFullLunchBoxView;

    // Should we take screenshots on step end
    private bool m_TakeScreenshotsOnStepEnd;

    // =============================================================================
    // PUBLIC
    // =============================================================================

    /// <summary>
    /// Retrieve UseFullLunchBoxView
    /// </summary>
    public bool UseFullLunchBoxView
    {
        get 
        { 
            return m_UseFullLunchBoxView;
        }
    }

    /// <summary>
    /// Retrieve TakeScreenshotsOnStepEnd
    /// </summary>
    public bool TakeScreenshotsOnStepEnd
    {
        get 
        { 
            return m_TakeScreenshotsOnStepEnd;
        }
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public LunchBoxCustomizationRecipeStep(SecurityElement child) : base(child)
    {

    }

    /// <summary>
    /// Copies the data from the XML to variables
    /// </summary>
    protected override void LoadStep(SecurityElement child)
    {
        base.LoadStep(child);

        // Retrieve parameters for this step
        if (child.Attributes != null)
        {
            if (child.Attributes.ContainsKey(ATTRIBUTE_USE_FULL_LUNCH_BOX_VIEW))
            {
                 // bool.Parse throws on values other than "true" or "false", in any letter case,
                 // so malformed XML stops the step loading.
                 m_UseFullLunchBoxView = bool.Parse(child.Attribute(ATTRIBUTE_USE_FULL_LUNCH_BOX_VIEW));
            }

            if (child.Attributes.ContainsKey(ATTRIBUTE_TAKE_SCREENSHOTS))
            {
                 m_TakeScreenshotsOnStepEnd = bool.Parse(child.Attribute(ATTRIBUTE_TAKE_SCREENSHOTS));
            }
        }
    }
}
