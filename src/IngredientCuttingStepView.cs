/*
 * The non-generic form of the cutting step view, fixed to IngredientCuttingRecipeStep.
 */
using UnityEngine;

public class IngredientCuttingStepView : IngredientCuttingStepView<IngredientCuttingRecipeStep>
{

}
