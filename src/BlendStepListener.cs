/*
 * Recipe step listener for blending steps that passes each step event to the common listener's
 * special-order and ingredient-selection handling.
 */
using UnityEngine;


public class BlendStepListener : CommonRecipeStepListener {
    public override void OnRecipeStepEvent<T>(RecipeStepView<T> stepView, T recipeStep, string eventName, object parameter = null) {
        base.OnRecipeStepEvent<T> (stepView, recipeStep, eventName, parameter);
        
        if(stepView != null) {
            switch(eventName) {
                case "BlendFailed":
                    break;
                case "BlendSuccess":
                    break;
            }
        }
    }
}
