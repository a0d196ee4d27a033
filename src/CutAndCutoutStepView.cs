/*
 * Concrete cut-and-cutout view bound to CutAndCutoutRecipeStep.
 */
using UnityEngine;

public class CutAndCutoutStepView : CutAndCutoutStepView<CutAndCutoutRecipeStep>
{
}
