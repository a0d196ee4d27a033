/*
 * Ties the generic slush pouring view to SlushPouringRecipeStep.
 */
using UnityEngine;

public class SlushPouringStepView : SlushPouringStepView<SlushPouringRecipeStep> {}
