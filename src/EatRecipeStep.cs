using System.Security;

/// <summary>
/// Base of the steps that cook what is eaten (boiling); it reads only what every RecipeStep reads.
/// </summary>
public class EatRecipeStep : RecipeStep
{
	public EatRecipeStep(SecurityElement child) : base(child)
	{
	}
}
