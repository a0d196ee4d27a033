/*
 * Scene anchors where the cutout phase places the fruit and the cutout tool.
 */
using UnityEngine;

public class CutAndCutoutSceneSetup : IngredientCuttingSceneSetup
{
	[SerializeField]
	private Transform m_CutoutIngredientAnchor;

	[SerializeField]
	private Transform m_CutoutToolAnchor;

	public Transform CutoutIngredientAnchor => m_CutoutIngredientAnchor;

	public Transform CutoutToolAnchor => m_CutoutToolAnchor;
}
