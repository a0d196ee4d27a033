/*
 * Recipe step for the payoff screen that reads an optional takeRecipePhotoInPayoff boolean
 * attribute, defaulting to true, and is always skipped when the player steps back.
 */
using UnityEngine;
using System.Security;

public class PayoffRecipeStep : RecipeStep
{
	protected const string TAKE_RECIPE_PHOTO_IN_PAYOFF_ATTRIBUTE = "takeRecipePhotoInPayoff";
    protected SpecialOrder m_CompletedSpecialOrder;
    protected bool m_TakeRecipePhotoInPayoff = true;
    
    public PayoffRecipeStep(SecurityElement child)
        : base(child)
    { }

    public SpecialOrder CompletedSpecialOrder
    {
        get { return m_CompletedSpecialOrder; }
        set { m_CompletedSpecialOrder = value; }
    }

    public bool TakeRecipePhotoInPayoff
    {
        get { return m_TakeRecipePhotoInPayoff; }
    }
	
	/// <summary>
	/// Going back always passes over the payoff.
	/// </summary>
	public override bool ShouldSkipStepOnPrevious ()
	{
		return true;
	}

    protected override void LoadStep(SecurityElement child)
    {
        base.LoadStep(child);
		if (child != null && child.Attributes != null)
		{
			if (child.Attributes.ContainsKey(TAKE_RECIPE_PHOTO_IN_PAYOFF_ATTRIBUTE))
			{
				// Boolean.Parse accepts only "True" or "False" in any case and throws
				// FormatException on other text; when the attribute is absent the default true
				// stays.
				m_TakeRecipePhotoInPayoff = System.Boolean.Parse(child.Attribute(TAKE_RECIPE_PHOTO_IN_PAYOFF_ATTRIBUTE));
			}
		}
    }
}
