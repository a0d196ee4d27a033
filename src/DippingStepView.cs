/*
 * Binds the generic dipping step view to DippingRecipeStep.
 */
using UnityEngine;

public class DippingStepView : DippingStepView<DippingRecipeStep>
{
}
