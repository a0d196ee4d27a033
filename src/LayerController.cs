/*
 * Sends each special ingredient, after the base bowl content handling, to the assigned ingredient
 * layer controller, and sends nothing when none is assigned.
 */
using UnityEngine;

/// <summary>
/// Layer controller.
/// </summary>
public class LayerController : BowlContentController
{
	[SerializeField] protected IngredientLayerController m_IngredientLayerController;
	
	protected override void OnSpecialIngredientAdded(SpecialIngredient specialIngredient)
	{
		base.OnSpecialIngredientAdded(specialIngredient);
		
		if (m_IngredientLayerController != null)
		{
			m_IngredientLayerController.OnSpecialIngredientAdded(specialIngredient);
		}
	}
}
