/*
 * Holds the references one recipe's eating step uses: an anchor transform, the food's mesh
 * renderer, an optional eating canvas with its evaluation, and the recipe name, which is hidden
 * from the Inspector.
 */
using UnityEngine;

public class RecipeEatingData : MonoBehaviour 
{
  public Transform m_AssetAnchor;
  public MeshRenderer m_FoodRenderer;
  // If this food needs an eating canvas!
  public EatingCanvas m_FoodEatingCanvas;
  public CanvasEvaluation m_FoodCanvasEvaluation;

  [HideInInspector]
  public string m_RecipeName = string.Empty;

  public RecipeEatingData( string recipeName, Transform assetAnchor , MeshRenderer foodRenderer, EatingCanvas foodEatingCanvas, CanvasEvaluation foodCanvasEvaluation)
  {
    m_RecipeName = recipeName;
    m_AssetAnchor = assetAnchor;
    m_FoodRenderer = foodRenderer;
    m_FoodEatingCanvas = foodEatingCanvas;
    m_FoodCanvasEvaluation = foodCanvasEvaluation;
  }
}
