/*
 * Binds the generic lunch box food transfer view to LunchBoxFoodTransferRecipeStep with no added
 * behavior.
 */
using UnityEngine;
public class LunchBoxFoodTransferStepView : LunchBoxFoodTransferStepView<LunchBoxFoodTransferRecipeStep> { }
