/*
 * Concrete view bound to the custom add-ingredients recipe step.
 */
using UnityEngine;

public class CustomAddDynamicIngredientsStepView : CustomAddDynamicIngredientsStepView<CustomAddDynamicIngredientsRecipeStep>
{
}
