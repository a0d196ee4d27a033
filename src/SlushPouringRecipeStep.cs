/*
 * Recipe step for slush pouring that loads only what the base recipe step reads.
 */
using System.Security;
using UnityEngine;
using TelraTia.Unity.Tweening;

public class SlushPouringRecipeStep : RecipeStep
{
	public SlushPouringRecipeStep(SecurityElement child)
		:base(child)
	{
	}
	
	protected override void LoadStep(SecurityElement child)
	{
		base.LoadStep(child);
	}
}
