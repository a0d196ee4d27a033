/*
 * A recipe step built from a SecurityElement, which is handed unchanged to RecipeStep.
 */
using System.Security;
using UnityEngine;

public class AddOneToManyAnchorsRecipeStep : RecipeStep {

	public AddOneToManyAnchorsRecipeStep(SecurityElement child) : base(child) {}
}
