/*
 * Mixing view bound to MixingRecipeStep, adding nothing of its own.
 */
using UnityEngine;

public class MixingStepView : MixingStepView<MixingRecipeStep>
{
}
