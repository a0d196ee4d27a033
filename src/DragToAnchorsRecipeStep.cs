/*
 * Recipe step for the drag-to-anchors interaction, built from its XML element.
 */
using System.Security;

public class DragToAnchorsRecipeStep : RecipeStep
{
	public DragToAnchorsRecipeStep(SecurityElement child)
		: base(child)
	{
	}
}
