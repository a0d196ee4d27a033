/*
 * Reads two optional boolean flags from a recipe step's XML element, on top of the base step
 * settings, and exposes them read-only. The appliance selection view uses them to decide whether a
 * chosen appliance is kept, where it is placed and whether it is hidden.
 */
using System.Security;
using System;

/// <summary>
/// Appliance selection recipe step.
/// </summary>
public class ApplianceSelectionRecipeStep : RecipeStep
{
    // Constants
    protected const string ADD_AS_PERSISTENT_OBJECT_ATTRIBUTE = "addAsPersistentObject";
    protected const string HIDE_APPLIANCE_AFTER_SELECTION = "hideApplianceAfterSelection";

    // Step settings
    protected bool m_AddAsPersistentObject;
    protected bool m_HideApplianceAfterSelection;

    // Properties
    public bool AddAsPersistentObject { get { return m_AddAsPersistentObject; } }
    public bool HideApplianceAfterSelection { get { return m_HideApplianceAfterSelection; } }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="child">XML element.</param>
    public ApplianceSelectionRecipeStep(SecurityElement child) : base(child) { }

    /// <summary>
    /// Load step.
    /// </summary>
    /// <param name="child">XML element.</param>
    protected override void LoadStep(SecurityElement child)
    {
        base.LoadStep(child);
        // SecurityElement.Attributes is null when the element has no attributes, so both flags
        // then keep their default of false.
        if (child.Attributes != null)
        {
            if (child.Attributes.ContainsKey(ADD_AS_PERSISTENT_OBJECT_ATTRIBUTE))
            {
                // bool.Parse accepts only "true" or "false" in any letter case and throws
                // FormatException on any other text.
                m_AddAsPersistentObject = bool.Parse(child.Attribute(ADD_AS_PERSISTENT_OBJECT_ATTRIBUTE));
            }
            if (child.Attributes.ContainsKey(HIDE_APPLIANCE_AFTER_SELECTION))
            {
                m_HideApplianceAfterSelection = bool.Parse(child.Attribute(HIDE_APPLIANCE_AFTER_SELECTION));
            }
        }
    }
}
