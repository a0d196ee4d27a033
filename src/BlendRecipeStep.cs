/*
 * Adds a lid flag to a recipe step, read from the step's "hasLid" attribute and left true when the
 * attribute is missing.
 */
using UnityEngine;
using System.Security;

public class BlendRecipeStep : RecipeStep
{
    protected const string BLENDER_LID_ATTRIBUTE_KEY = "hasLid";
    protected bool m_HasLid = true;

    public bool HasLid{
        get { return m_HasLid; }
    }

    public BlendRecipeStep(SecurityElement child) : base(child)
    {
    }

    protected override void LoadStep(SecurityElement child)
    {
        base.LoadStep(child);

        if (child.Attributes != null && child.Attributes.ContainsKey(BLENDER_LID_ATTRIBUTE_KEY))
        {
            string tmp = child.Attribute(BLENDER_LID_ATTRIBUTE_KEY);
            // On text that is not a valid boolean, TryParse writes false into m_HasLid, so the lid
            // is turned off rather than left at its default.
            bool.TryParse(tmp, out m_HasLid);
        }

        
    }
}
