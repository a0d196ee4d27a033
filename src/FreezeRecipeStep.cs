/*
 * Freezing recipe step with no data beyond the base step.
 */
using System.Security;
using UnityEngine;

using TelraTia.Extensions;


/**
 * Defines a freeze instructionStep
 */
public class FreezeRecipeStep : RecipeStep
{
	public FreezeRecipeStep(SecurityElement child) : base(child) {}
}
