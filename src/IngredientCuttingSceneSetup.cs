/*
 * Scene setup that holds the cutting board item and the anchor transforms for the bowl, the board,
 * the tool and the ingredient.
 */
using UnityEngine;

public class IngredientCuttingSceneSetup : SceneSetup
{
	public RecipeItem m_CuttingBoard;
	
	public Transform m_BowlAnchor;
	public Transform m_CuttingBoardAnchor;
	public Transform m_ToolAnchor;
	public Transform m_IngredientAnchor;
}
