/*
 * Uses smoothie-specific tint blending of regular and special ingredients.
 */
using UnityEngine;

public class SmoothieBowl : Bowl
{
	public override Color GetAverageTint ()
	{
		return BakingUtils.GetSmoothieAverageTint(m_CurrentIngredientsInBowl, m_BowlContentController.SpecialIngredients);
	}
}
