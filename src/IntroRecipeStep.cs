/*
 * A recipe step built from its XML element by the base constructor that reports the pause panel
 * should not be shown.
 */
using System.Security;

/// <summary>
/// Intro recipe step.
/// </summary>
public class IntroRecipeStep : RecipeStep {
	#region Constructor
	public IntroRecipeStep(SecurityElement child) : base(child)
	{
		
	}
	#endregion
	
	#region Methods
	public override bool ShowPausePanel()
	{
		return false;
	}
	#endregion
}
