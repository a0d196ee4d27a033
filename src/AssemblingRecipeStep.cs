using System.Security;
using System;

/// <summary>
/// Assembling recipe step.
/// </summary>
public class AssemblingRecipeStep : RecipeStep
{
    // Constants
    protected const string ASSEMBLING_TYPE_TAG = "assemblingType";

    // Step settings
    private string m_AssemblingType = string.Empty;

    // Properties
    public string AssemblingType { get { return m_AssemblingType; } }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="child">XML element.</param>
    public AssemblingRecipeStep(SecurityElement child) : base(child) { }

    /// <summary>
    /// Load step.
    /// </summary>
    /// <param name="child">XML element.</param>
    protected override void LoadStep(SecurityElement child)
    {
        base.LoadStep(child);
        if (child.Attributes != null
            && child.Attributes.ContainsKey(ASSEMBLING_TYPE_TAG))
        {
            // Without the attribute the type stays empty and matches only controllers whose type
            // is also empty.
            m_AssemblingType = child.Attribute(ASSEMBLING_TYPE_TAG);
        }
    }
}
