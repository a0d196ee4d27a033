/*
 * Ties the generic sprinkles view to SprinklesRecipeStep.
 */
using UnityEngine;

public class SprinklesStepView : SprinklesStepView<SprinklesRecipeStep> {}
