/*
 * Non-generic form of the step view, bound to AddIngredientsRecipeStep.
 */
using UnityEngine;

public class AddIngredientsStepView : AddIngredientsStepView<AddIngredientsRecipeStep>
{
}
