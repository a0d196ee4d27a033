/*
 * Binds the generic dynamic-ingredients step view to AddDynamicIngredientsRecipeStep, adding
 * nothing.
 */
using UnityEngine;

public class AddDynamicIngredientsStepView : AddDynamicIngredientsStepView<AddDynamicIngredientsRecipeStep>
{

}
