/*
 * Mixing step read from an XML element; it is always skipped when going back.
 */
using System.Security;

public class MixingRecipeStep : RecipeStep
{
	public MixingRecipeStep(SecurityElement child)
		: base(child)
	{
	}

	public override bool ShouldSkipStepOnPrevious()
	{
		return true;
	}
}
