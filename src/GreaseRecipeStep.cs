using System.Security;
using UnityEngine;

using TelraTia.Extensions;

/**
 * Defines a grease recipeStep. A combination of greaseCount and mesh are
 * sufficient to reveal the grease.
 */
public class GreaseRecipeStep : RevealingRecipeStep
{
	/// <summary>
	/// This step adds no attributes of its own. All parsing is done by the base classes.
	/// </summary>
	public GreaseRecipeStep(SecurityElement child) : base(child) { }
}
