/*
 * Recipe step for the cut-and-cutout flow, reusing the dynamic-ingredient cutting step.
 */
using System.Security;

public class CutAndCutoutRecipeStep : DynamicIngredientCuttingRecipeStep
{
	public CutAndCutoutRecipeStep(SecurityElement child)
		: base(child)
	{
	}
}
