/*
 * After the base handling of a special ingredient, moves it under the ingredient layer
 * controller's transform when one is assigned.
 */
using UnityEngine;

/// <summary>
/// Cupcake layer controller.
/// </summary>
public class CupcakeLayerController : LayerController
{
	protected override void OnSpecialIngredientAdded(SpecialIngredient specialIngredient)
	{
		base.OnSpecialIngredientAdded(specialIngredient);
		
		if (m_IngredientLayerController != null)
		{
			specialIngredient.transform.parent = m_IngredientLayerController.transform;
		}
	}
}
